/*
 * Exposes an object's input points as a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace Evrofen
{
    public interface IInputPointParse
    {
        Dictionary<string, object> GetInputPoints();
    }
}
