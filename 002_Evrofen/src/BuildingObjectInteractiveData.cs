/*
 * ScriptableObject asset listing level transposition blocks, each naming its block, the next
 * block's place point, and a current flag.
 */
using System;
using UnityEngine;

public class BuildingObjectInteractiveData : ScriptableObject
{
    [Serializable]
    public class LevelTranspositionBlockData
    {
        public string Block;
        public string NextBlockPlacePoint;
        public bool IsCurrent;   
    }

    public LevelTranspositionBlockData[] LevelTranspositionBlocks;       
}
