/*
 * Serializable ad-type selection kept as a bit mask, expanded on demand into a list of AdsTypeEnum
 * values and a comma-joined summary returned as an "AdsTypes" key/value pair.
 */
using System.Collections.Generic;
using System.Text;
using static MelriRa.GamesAds;
using Evrofen;
using DorvoRix;
using UnityEngine;

namespace MelriRa
{
    [System.Serializable]
    public class AdsTypeDefinition : IWrapperData
    {
        [SerializeField]
        private int _mask = -1;

        public KeyValuePair<string, string> GetInfo()
        {
            var types = GetAdsTypes();
            var sb = new StringBuilder();

            foreach (var type in types)
            {
                sb.Append(type.ToString());
                sb.Append(", ");
            }
            // Drops the trailing ", " left by the loop; with no types selected the builder is
            // empty, nothing is removed and the value is an empty string.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 2, 2);

            return new KeyValuePair<string, string>("AdsTypes", sb.ToString());
        }

        public List<AdsTypeEnum> GetAdsTypes()
        {
            var types = new List<AdsTypeEnum>();

            if (_mask < 0)
            {
                var names = System.Enum.GetNames(typeof(AdsTypeEnum));

                for (int i = 0; i < names.Length; i++)
                {
                    types.Add((AdsTypeEnum)System.Enum.Parse(typeof(AdsTypeEnum), names[i]));
                }
            }
            else
            if (_mask > 0)
            {
                var names = System.Enum.GetNames(typeof(AdsTypeEnum));

                for (int i = 0; i < names.Length; i++)
                {
                    // Bit i matches the i-th name from Enum.GetNames, so mask 5 (binary 101)
                    // selects the first and third names and skips the second.
                    var countType = 1 << i;
                    if ((_mask & countType) != 0)
                        types.Add((AdsTypeEnum)System.Enum.Parse(typeof(AdsTypeEnum), names[i]));
                }
            }

            return types;
        }
    }
}
