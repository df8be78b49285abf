/*
 * Input element base whose Down, Up and Hold outputs are exposed selectively. GetOutputPoints asks
 * the Events definition which event types are enabled and adds the matching output for each, in
 * the definition's order. A disabled type gets no point in the diagram, and types the switch does
 * not match are skipped.
 */
using System.Collections.Generic;
using System.Reflection;
using DorvoRix;
using DorvoRix.Extensions;
using DorvoRix.Variables;
using UnityEngine;

namespace Evrofen.Elements
{
    public abstract class InputEventsAbstract : InputAbstract, IOutputPointParse
	{
		public InputEventsDefinition Events;

		public OUTPUT_POINT Down = new OUTPUT_POINT();
		public OUTPUT_POINT Up = new OUTPUT_POINT();
		public OUTPUT_POINT Hold = new OUTPUT_POINT();

		public Dictionary<string, object> GetOutputPoints()
		{
			var points = new Dictionary<string, object>();
            var list = Events.GetEvents();
            foreach(var item in list)
            {
                switch(item)
                {
                    case InputEventType.Down:
                        points.Add("Down", Down);
                        break;
                    case InputEventType.Up:
                        points.Add("Up", Up);
                        break;
                    case InputEventType.Hold:
                        points.Add("Hold", Hold);
                        break;
                }
            }
			return points;
		}
	}
}
