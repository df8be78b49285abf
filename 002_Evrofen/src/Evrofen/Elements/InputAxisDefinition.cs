/*
 * Serializable holder for one axis name, which GetInfo reports as the pair ("Axis", Name).
 */
using System.Collections.Generic;

namespace Evrofen.Elements
{
    [System.Serializable]
    public class InputAxisDefinition : IWrapperData
    {
        public string Name;

        public InputAxisDefinition()
        { }

        public KeyValuePair<string, string> GetInfo()
        {
            return new KeyValuePair<string, string>("Axis", Name);
        }
    }
}
