/*
 * Serializable message definition: an integer Id that senders and receivers match on, plus a
 * serialized name that GetInfo reports under the label "Message".
 */
using System;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evrofen.Elements
{
    [Serializable]
    public class DiagramMessageDefinition : IWrapperData
    {
        public int Id;
        
        [SerializeField]
        private string _name; 
        
        public KeyValuePair<string, string> GetInfo()
        {
            return new KeyValuePair<string, string>("Message", _name);
        }
    }
}
