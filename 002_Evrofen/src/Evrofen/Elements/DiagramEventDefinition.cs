/*
 * Serializable pair of diagram ids, ToId and FromId, read by GoToDiagram and ComeFromDiagram, plus
 * a serialized name that GetInfo reports under the label "Diagram".
 */
using System;
using System.Collections.Generic;
using DorvoRix;
using UnityEngine;
using UnityEngine.Serialization;

namespace Evrofen.Elements
{
    [Serializable]
    public class DiagramEventDefinition : IWrapperData
    {
        public string ToId;
        public string FromId;
        
        [SerializeField]
        private string _name; 
        
        public KeyValuePair<string, string> GetInfo()
        {
            return new KeyValuePair<string, string>("Diagram", _name);
        }
    }
}
