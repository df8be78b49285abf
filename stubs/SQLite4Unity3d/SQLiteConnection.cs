// Stand-in for SQLite4Unity3d's connection (SQLite4Unity3d.SQLiteConnection), which cannot be had here: the members
// the project calls, handing the work on to Microsoft.Data.Sqlite. Values always go into the SQL as parameters. Errors
// from SQLite propagate as Microsoft.Data.Sqlite.SqliteException (the project's SQLiteException lives in the game's
// assembly, out of this one's reach); Get of a missing row throws InvalidOperationException, and Update of a class
// with no primary key NotSupportedException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLite4Unity3d
{
    public class SQLiteConnection : IDisposable
    {
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;

        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = false)
        {
            DatabasePath = databasePath;
            StoreDateTimeAsTicks = storeDateTimeAsTicks;

            var mode = (openFlags & SQLiteOpenFlags.ReadWrite) == 0
                ? SqliteOpenMode.ReadOnly
                : (openFlags & SQLiteOpenFlags.Create) != 0 ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
            var builder = new SqliteConnectionStringBuilder { DataSource = databasePath, Mode = mode, Pooling = false };
            _connection = new SqliteConnection(builder.ToString());
            _connection.Open();
        }

        public string DatabasePath { get; private set; }

        public bool StoreDateTimeAsTicks { get; private set; }

        /// <summary>Creates the class's table (and an index for each [Unique] column) if it does not exist yet.</summary>
        public int CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            // The createFlags argument is ignored in this stub, unlike sqlite-net, where flags
            // such as ImplicitPK make a column named Id the primary key. Here a table that already
            // exists is left as it is; sqlite-net's CreateTable adds the columns that its class
            // has and the table lacks.
            var map = TableMapping.For(typeof(T));
            var columns = map.Columns.Select(c => TableMapping.Quote(c.Name) + " " + SqlType(c.PropertyType)
                + (c == map.PrimaryKey ? " PRIMARY KEY NOT NULL" : string.Empty));
            var result = Execute("CREATE TABLE IF NOT EXISTS " + TableMapping.Quote(map.TableName) + " (" + string.Join(", ", columns) + ")");

            foreach (var column in map.Columns.Where(c => c.IsDefined(typeof(UniqueAttribute), true)))
            {
                Execute("CREATE UNIQUE INDEX IF NOT EXISTS " + TableMapping.Quote(map.TableName + "_" + column.Name)
                    + " ON " + TableMapping.Quote(map.TableName) + " (" + TableMapping.Quote(column.Name) + ")");
            }
            return result;
        }

        /// <summary>The row with this primary key, or null when there is none.</summary>
        public T Find<T>(object pk) where T : new()
        {
            var map = TableMapping.For(typeof(T));
            if (map.PrimaryKey == null)
            {
                throw new NotSupportedException("Cannot find in " + map.TableName + ": it has no primary key");
            }

            using (var command = CreateCommand("SELECT * FROM " + TableMapping.Quote(map.TableName) + " WHERE " + TableMapping.Quote(map.PrimaryKey.Name) + " = $pk LIMIT 1"))
            {
                command.Parameters.AddWithValue("$pk", ToDb(pk));
                using (var reader = command.ExecuteReader())
                {
                    return reader.Read() ? Read<T>(map, reader) : default(T);
                }
            }
        }

        /// <summary>The row with this primary key; throws InvalidOperationException when there is none.</summary>
        public T Get<T>(object pk) where T : new()
        {
            var found = Find<T>(pk);
            if (found == null)
            {
                throw new InvalidOperationException("No " + TableMapping.For(typeof(T)).TableName + " row has the primary key " + pk);
            }
            return found;
        }

        /// <summary>Adds the object as a new row; returns the number of rows added.</summary>
        public int Insert(object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            var map = TableMapping.For(obj.GetType());
            var names = map.Columns.Select(c => TableMapping.Quote(c.Name));
            var parameters = map.Columns.Select((c, i) => "$p" + i);
            // Every mapped column, the primary key included, goes into the INSERT, and the object
            // is never written back to. In sqlite-net, an auto-increment key is left out and the
            // new row id is set on the object.
            using (var command = CreateCommand("INSERT INTO " + TableMapping.Quote(map.TableName) + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", parameters) + ")"))
            {
                for (int i = 0; i < map.Columns.Length; i++)
                {
                    command.Parameters.AddWithValue("$p" + i, ToDb(map.Columns[i].GetValue(obj)));
                }
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Writes the object's columns over the row with its primary key; returns the number of rows changed.</summary>
        public int Update(object obj)
        {
            if (obj == null)
            {
                return 0;
            }

            var map = TableMapping.For(obj.GetType());
            if (map.PrimaryKey == null)
            {
                throw new NotSupportedException("Cannot update " + map.TableName + ": it has no primary key");
            }

            var columns = map.Columns.Where(c => c != map.PrimaryKey).ToArray();
            if (columns.Length == 0)
            {
                return 0;
            }

            var sets = columns.Select((c, i) => TableMapping.Quote(c.Name) + " = $p" + i);
            using (var command = CreateCommand("UPDATE " + TableMapping.Quote(map.TableName) + " SET " + string.Join(", ", sets) + " WHERE " + TableMapping.Quote(map.PrimaryKey.Name) + " = $pk"))
            {
                for (int i = 0; i < columns.Length; i++)
                {
                    command.Parameters.AddWithValue("$p" + i, ToDb(columns[i].GetValue(obj)));
                }
                command.Parameters.AddWithValue("$pk", ToDb(map.PrimaryKey.GetValue(obj)));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Starts a transaction; throws InvalidOperationException when one is already open.</summary>
        public void BeginTransaction()
        {
            if (_transaction != null)
            {
                throw new InvalidOperationException("Cannot begin a transaction while already in a transaction.");
            }
            _transaction = _connection.BeginTransaction();
        }

        /// <summary>Commits the open transaction, if any.</summary>
        public void Commit()
        {
            if (_transaction == null)
            {
                return;
            }
            var transaction = _transaction;
            _transaction = null;
            transaction.Commit();
            transaction.Dispose();
        }

        /// <summary>Rolls back the open transaction, if any.</summary>
        public void Rollback()
        {
            if (_transaction == null)
            {
                return;
            }
            var transaction = _transaction;
            _transaction = null;
            transaction.Rollback();
            transaction.Dispose();
        }

        /// <summary>Closes the database; an open transaction is rolled back.</summary>
        public void Close()
        {
            if (_transaction != null)
            {
                _transaction.Dispose();
                _transaction = null;
            }
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        private int Execute(string sql)
        {
            using (var command = CreateCommand(sql))
            {
                return command.ExecuteNonQuery();
            }
        }

        private SqliteCommand CreateCommand(string sql)
        {
            if (_connection == null)
            {
                throw new InvalidOperationException("The database is closed.");
            }
            var command = _connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = _transaction;
            return command;
        }

        private T Read<T>(TableMapping map, SqliteDataReader reader) where T : new()
        {
            var obj = new T();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var column = map.Columns.FirstOrDefault(c => string.Equals(c.Name, reader.GetName(i), StringComparison.OrdinalIgnoreCase));
                if (column != null)
                {
                    column.SetValue(obj, FromDb(reader.IsDBNull(i) ? null : reader.GetValue(i), column.PropertyType));
                }
            }
            return obj;
        }

        private object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (value is DateTime)
            {
                var time = (DateTime)value;
                return StoreDateTimeAsTicks ? (object)time.Ticks : time.ToString("yyyy-MM-dd HH:mm:ss.fffffff");
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value);
            }
            if (value is bool)
            {
                return (bool)value ? 1L : 0L;
            }
            return value;
        }

        private object FromDb(object value, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (target == typeof(byte[]))
            {
                return value as byte[];
            }
            if (target == typeof(DateTime))
            {
                return value is long ? new DateTime((long)value) : DateTime.Parse(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
            }
            if (target == typeof(bool))
            {
                return Convert.ToInt64(value) != 0;
            }
            if (target.IsEnum)
            {
                return Enum.ToObject(target, Convert.ToInt64(value));
            }
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string SqlType(Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string))
            {
                return "TEXT";
            }
            if (target == typeof(byte[]))
            {
                return "BLOB";
            }
            if (target == typeof(float) || target == typeof(double) || target == typeof(decimal))
            {
                return "REAL";
            }
            if (target == typeof(DateTime))
            {
                return StoreDateTimeAsTicks ? "INTEGER" : "TEXT";
            }
            if (target.IsPrimitive || target.IsEnum)
            {
                return "INTEGER";
            }
            throw new NotSupportedException("Don't know about " + type);
        }
    }
}
