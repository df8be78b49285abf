/*
 * ScriptableObject asset listing external resources, each with an id, a resource type and a
 * load-on-start flag.
 */
using System;
using UnityEngine;

public class ExternalResourcesInfo : ScriptableObject
{
    [Serializable]
    public class ExternalResourceInfo
    {
        public string Id;
        public ExternalResourceManager.ResourceEnumType ResourceType;
        public bool LoadOnStart;
    }

    public ExternalResourceInfo[] Resources;
}
