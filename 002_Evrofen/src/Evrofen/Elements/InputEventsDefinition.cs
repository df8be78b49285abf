/*
 * Serializable selection of input event types, stored as a bit mask, expanded into a list on
 * demand and summarized as text for display.
 */
using DorvoRix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Evrofen.Elements
{
	[Serializable]
	public class InputEventsDefinition : IWrapperData
	{
		[SerializeField]
		private int _mask = -1;

		private List<InputEventType> _listEvents = new List<InputEventType>();

        public InputEventsDefinition()
		{
		}

		public List<InputEventType> GetEvents()
		{
			// The list is built only while it is empty and is reused afterwards, so _mask is read
			// only until the list has entries.
			if(_listEvents.Count == 0)
			{
				if(_mask < 0)
				{
					_listEvents.Add(InputEventType.Down);
					_listEvents.Add(InputEventType.Up);
					_listEvents.Add(InputEventType.Hold);
				}
				else if(_mask > 0)
				{
					// Bit i selects the enum value whose number is i, so mask 5 (bits 0 and 2)
					// yields values 0 and 2. Any negative mask yields all three types and 0 yields
					// none.
					for(int i = 0; i < 3; i++)
					{
						int bit = 1 << i;
						if((_mask & bit) != 0)
						{
							_listEvents.Add((InputEventType)i);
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
            foreach(var item in list)
            {
                result.Append(item.ToString());
                result.Append(", ");
            }
            if(result.Length > 0)
            {
                result.Remove(result.Length - 2, 2);
            }
            return new KeyValuePair<string, string>("Events", result.ToString());
        }
    }
}
