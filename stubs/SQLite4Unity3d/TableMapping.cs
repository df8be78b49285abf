// Part of the stand-in for SQLite4Unity3d's object mapping, which cannot be had here: a class's table is its [Table]
// name (else the class name) and its columns are its public read-write instance properties, with [PrimaryKey] and
// [Unique] as marked.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SQLite4Unity3d
{
    internal class TableMapping
    {
        private static readonly Dictionary<Type, TableMapping> _mappings = new Dictionary<Type, TableMapping>();

        private TableMapping(Type type)
        {
            var table = type.GetCustomAttribute<TableAttribute>(true);
            TableName = table != null && !string.IsNullOrEmpty(table.Name) ? table.Name : type.Name;
            Columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .ToArray();
            PrimaryKey = Columns.FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));
        }

        public string TableName { get; private set; }

        public PropertyInfo[] Columns { get; private set; }

        /// <summary>The [PrimaryKey] column, null when there is none.</summary>
        public PropertyInfo PrimaryKey { get; private set; }

        public static TableMapping For(Type type)
        {
            lock (_mappings)
            {
                TableMapping mapping;
                if (!_mappings.TryGetValue(type, out mapping))
                {
                    mapping = new TableMapping(type);
                    _mappings[type] = mapping;
                }
                return mapping;
            }
        }

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
