// Stand-in for SQLite4Unity3d's mapping attributes (SQLite4Unity3d: TableAttribute, PrimaryKeyAttribute,
// UniqueAttribute), which cannot be had here: they name a class's table, its primary key and its unique columns.
using System;

namespace SQLite4Unity3d
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class UniqueAttribute : Attribute
    {
    }
}
