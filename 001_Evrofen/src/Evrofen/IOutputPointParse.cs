/*
 * Exposes an object's output points as a string-keyed dictionary.
 */
using System.Collections.Generic;

namespace Evrofen
{
    public interface IOutputPointParse
    {
        Dictionary<string, object> GetOutputPoints();
    }
}
