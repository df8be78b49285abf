// Stand-in for SQLite4Unity3d's flags (SQLite4Unity3d: SQLiteOpenFlags, CreateFlags), which cannot be had here: how a
// database file is opened (SQLite's open flags) and how a table is created.
using System;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4
    }

    [Flags]
    public enum CreateFlags
    {
        None = 0
    }
}
