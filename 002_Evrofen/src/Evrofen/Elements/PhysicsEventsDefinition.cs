/*
 * Serializable selection of physics event types, kept as a bit mask, expanded lazily into a list
 * and summarized under an "Events" label for display.
 */
using System;
using DorvoRix;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;
using static Evrofen.VSPhysics;

namespace Evrofen.Elements
{
    [Serializable]
    public class PhysicsEventsDefinition : IWrapperData
    {
        /// <summary>
        /// -1 selects every type, 0 selects none, and positive values pick types by bit.
        /// </summary>
        [SerializeField]
        private int _mask = -1;

        private List<PhysicsEventType> _listEvents = new List<PhysicsEventType>();

        public PhysicsEventsDefinition()
        {
        }

        public List<PhysicsEventType> GetEvents()
        {
            // Once the list holds entries it is reused, so later changes to _mask are not read
            // again. An empty result is rebuilt on every call.
            if (_listEvents.Count == 0)
            {
                if (_mask < 0)
                {
                    _listEvents.Add(PhysicsEventType.Enter);
                    _listEvents.Add(PhysicsEventType.Exit);
                    _listEvents.Add(PhysicsEventType.Stay);
                }
                else if (_mask > 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        int bit = 1 << i;
                        if ((_mask & bit) != 0)
                        {
                            _listEvents.Add((PhysicsEventType)i);
                        }
                    }
                }
            }
            return _listEvents;
        }


        public KeyValuePair<string, string> GetInfo()
        {
            var list = GetEvents();
            var result = new StringBuilder();
            foreach (var item in list)
            {
                result.Append(item.ToString());
                result.Append(", ");
            }
            // Drops the final ", " separator, so Enter and Exit become "Enter, Exit"; with no
            // events the text stays empty.
            if (result.Length > 0)
            {
                result.Remove(result.Length - 2, 2);
            }
            return new KeyValuePair<string, string>("Events", result.ToString());
        }
    }
}
