/*
 * Finds GameObjects near the object in unityObject each time Search is pulsed. Candidates come
 * from the whole scene or from one tag, are filtered by the layer mask, exclude that centre
 * object, and are sorted nearest first by SortByDistance. OnlyNearest sends at most one match;
 * otherwise every object within the current distance is sent after a single true on Result. The
 * distance starts at DefaultDistance, and SetDistance replaces it.
 */
namespace Evrofen.Elements
{
    using DorvoRix;
    using System.Collections.Generic;
    using UnityEngine;

    [ElementDefinition(Name = "SearchGameObjectByDistance", Path = "Utils/Search", Tooltip = "Search the scene for game objects by the distance around the given game object", Color = "#FFEB04FF")]
    public class SearchGameObjectByDistance : VSObjectAbstract<GameObject>
    {
        public LayerMask SearchInLayer;
        public string SearchByTag;
        [ViewInDiagram]
        public bool OnlyNearest;
        public float DefaultDistance;
        /// <summary>
        /// Search radius used by every search; it is reset to DefaultDistance only when Constructor
        /// runs.
        /// </summary>
        private float _distance;

        public INPUT_POINT<float> SetDistance = new INPUT_POINT<float>();
        public INPUT_POINT Search = new INPUT_POINT();
        public OUTPUT_POINT<bool> Result = new OUTPUT_POINT<bool>();
        public OUTPUT_POINT<VSObject> GameObj = new OUTPUT_POINT<VSObject>();

        public override void Constructor()
        {
            this.Search.Handler = SearchHandler;
            this.SetDistance.Handler = SetDistanceHandler;

            this._distance = this.DefaultDistance;
        }

        void SetDistanceHandler(float value)
        {
            this._distance = value;
        }

        void SearchHandler()
        {
            DoActionAfterValidation(() =>
            {
                List<GameObject> gameObjects = new List<GameObject>();

                // An empty tag means no tag filter, so every GameObject found is a candidate; both
                // Unity lookups return only active objects.
                if (this.SearchByTag == string.Empty)
                {
                    gameObjects.AddRange(Object.FindObjectsOfType<GameObject>());
                }
                else
                {
                    gameObjects.AddRange(GameObject.FindGameObjectsWithTag(this.SearchByTag));
                }

                if (this.SearchInLayer.value != LayerMask.NameToLayer("Default"))
                {
                    // Drops objects whose layer is not in the mask.
                    gameObjects.RemoveAll((value) =>
                    {
                        // 1 << layer turns the layer number into its mask bit: layer 8 gives 256,
                        // so the object stays only if bit 8 of SearchInLayer is set.
                        return (this.SearchInLayer.value & (1 << value.layer)) == 0;
                    });
                }

                // The centre object would always be nearest, at distance 0, so it is removed
                // before sorting.
                gameObjects.Remove(this.unityObject);

                if (gameObjects.Count > 0)
                {
                    // Ascending order means the first in-range object found by either loop below
                    // is the nearest one.
                    gameObjects.Sort(SortByDistance);

                    if (this.OnlyNearest)
                    {
                        // With a distance of 0 the nearest object is sent.
                        if (this._distance == 0)
                        {
                            this.Result.Execute(true);

                            this.GameObj.Execute(new VSObject(gameObjects[0]));
                        }
                        else
                        {
                            for (int i = 0; i < gameObjects.Count; i++)
                            {
                                GameObject element = gameObjects[i];

                                float distance = Vector3.Distance(element.transform.position, this.unityObject.transform.position);

                                // Picks the nearest object within this distance; if none
                                // qualifies, nothing is sent, not even false.
                                if (distance <= this._distance)
                                {
                                    this.Result.Execute(true);

                                    this.GameObj.Execute(new VSObject(element));

                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        bool success = false;

                        for (int i = 0; i < gameObjects.Count; i++)
                        {
                            GameObject element = gameObjects[i];

                            float distance = Vector3.Distance(element.transform.position, this.unityObject.transform.position);

                            // A match only needs a distance of at most _distance, so with a radius
                            // of 0 only objects at the exact centre position are sent.
                            if (distance <= this._distance)
                            {
                                if (!success)
                                {
                                    this.Result.Execute(true);

                                    success = true;
                                }

                                this.GameObj.Execute(new VSObject(element));
                            }
                        }

                        // False is sent here only when no candidate lay within range; an empty
                        // candidate list sends false in the branch below.
                        if (!success)
                        {
                            this.Result.Execute(false);
                        }
                    }
                }
                else
                {
                    this.Result.Execute(false);
                }
            }, null);
        }

        /// <summary>
        /// Comparison for List.Sort: a negative result puts one before two, so closer objects come
        /// first; distances are recomputed on each comparison.
        /// </summary>
        int SortByDistance(GameObject one, GameObject two)
        {
            float distanceToOne = Vector3.Distance(one.transform.position, this.unityObject.transform.position);

            float distanceToTwo = Vector3.Distance(two.transform.position, this.unityObject.transform.position);

            return distanceToOne.CompareTo(distanceToTwo);
        }
    }
}
