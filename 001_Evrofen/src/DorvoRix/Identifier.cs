/*
 * Gives each instance of a derived class a new GUID string as its read-only Id.
 */
using System;
using UnityEngine;

namespace DorvoRix
{
    [Serializable]
    public abstract class Identifier
    {
        public string Id
        {
            get { return _id; }
        }

        private string _id = String.Empty;

        public Identifier()
        {
            _id = Guid.NewGuid().ToString();
        }
    }
}
