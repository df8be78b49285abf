/*
 * Makes an element a drop target for DragDropHelper. It registers itself with the helper's
 * singleton when constructed, and the SetState input registers or unregisters it later. Through
 * IDropTarget the helper can ask whether an id is accepted and whether a point lies in the drop
 * area. The helper then reports the outcome, which the element turns into output signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvoRix;
using DorvoRix.Variables;
using UnityEngine;
using Evrofen.DragDrop;
using DorvoRix.Extensions;

namespace Evrofen.Elements
{
    public abstract class DropTargetAbstract<СacheComponent> : GameObjectComponentAbstract<СacheComponent>, IDropTarget where СacheComponent : Component
    {
        public INPUT_POINT<bool> SetState = new INPUT_POINT<bool>();

        /// <summary>
        /// Сработает при попадании
        /// </summary>
        public OUTPUT_POINT SuccessCollect = new OUTPUT_POINT();
        /// <summary>
        /// Сработает при промахе
        /// </summary>
        public OUTPUT_POINT FailCollect = new OUTPUT_POINT();
        /// <summary>
        /// Id попавшего объекта
        /// </summary>
        public OUTPUT_POINT<string> CollectedId = new OUTPUT_POINT<string>();
        /// <summary>
        /// Сам попавший объект
        /// </summary>
        public OUTPUT_POINT<VSObject> CollectedObj = new OUTPUT_POINT<VSObject>();

        /// <summary>
        /// Ids this target accepts; CollectThisObject matches them by exact, case-sensitive string
        /// equality.
        /// </summary>
        public List<string> CollectObjectId = new List<string>();

        public override void Constructor()
        {
            SetState.Handler = SetStateHandler;

            MonoBehaviourSingleton<DragDropHelper>.Instance.RegisterDropTarget(this);
        }

        private void SetStateHandler(bool value)
        {
            if (value)
            {
                MonoBehaviourSingleton<DragDropHelper>.Instance.RegisterDropTarget(this);
            }
            else
            {
                MonoBehaviourSingleton<DragDropHelper>.Instance.UnregisterDropTarget(this);
            }
        }

        public bool CollectThisObject(string id)
        {
            return CollectObjectId.Contains(id);
        }

        /// <summary>
        /// Fires CollectedId first, then CollectedObj with the object wrapped in a new VSObject,
        /// and SuccessCollect last.
        /// </summary>
        public void DropSuccessful(string id, GameObject gameObject)
        {
            CollectedId.Execute(id);
            CollectedObj.Execute(new VSObject(gameObject));
            SuccessCollect.Execute();
        }

        public void DropFailed()
        {
            FailCollect.Execute();
        }

        /// <summary>
        /// Subclasses decide how their area is tested against the given point.
        /// </summary>
        public abstract bool DropAreaContainsPoint(Vector3 point);
    }
}
