/*
 * ScriptableObject asset describing a building: the root part, named positions for the complete
 * view and root placement, an awake duration, and per-part data mapping a source to targets with
 * orientation, tutorial and collider flags and a localized name.
 */
using System;
using UnityEngine;
using Evrofen.Localization;

public sealed class BuildingObjectData : ScriptableObject
{
    [Serializable]
    public class BuildingPartData
    {
        public string Source;
        public string[] Targets;
        public string TargetPosition;
        public string RootOrientation;
        public bool UseForTutorial;
        public bool DontUseColliderForRoot;
        public LocalizationTagDefinition PartNameTag;
    }
            
    public string RootPart;
    public string CompleteViewPosition;
    public string RootPlacePosition;
    public float AwakeDuration;

    public BuildingPartData[] BuildingParts;
}
