/*
 * Asset for one buildable object: an Id, a preview sprite and a level scene. Awake gives it a new
 * GUID when the Id is empty.
 */
using System;
using Evrofen.Elements;
using UnityEngine;
using Evrofen;

public sealed class ObjectBuilder : ScriptableObject
{
    public string Id;
    public Sprite Preview;
    public SceneDefinition Level;

    void Awake()
    {
        if (string.IsNullOrEmpty(this.Id))
        {
            this.Id = System.Guid.NewGuid().ToString();
        }
    }
}
