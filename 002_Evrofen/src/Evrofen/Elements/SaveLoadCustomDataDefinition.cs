using UnityEngine;

namespace Evrofen.Elements
{
    /// <summary>
    /// Определение данных для сохранения и загрузки
    /// </summary>
    [System.Serializable]
    public class SaveLoadCustomDataDefinition
    {
        /// <summary>
        /// Id names the stored entry, and DataType says how its value is read back.
        /// </summary>
        public string Id;

        public CustomDataTypeEnum DataType;
    }
}
