/*
 * Asset grouping builders; ObjectBuildersDB queues sets by ascending Priority.
 */
using Evrofen.Elements;
using UnityEngine;
using Evrofen;

public sealed class ObjectBuilderSet : ScriptableObject
{
    public int Priority;
    public ObjectBuilder[] ObjectBuilders;
}
