/*
 * Returns a single pair of strings through GetInfo.
 */
using System.Collections.Generic;

namespace Evrofen
{
    public interface IWrapperData
    {
        KeyValuePair<string, string> GetInfo();
    }
}
