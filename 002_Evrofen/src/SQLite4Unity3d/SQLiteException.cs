/*
 * An exception that keeps the SQLite result code alongside its message; it is made through New
 * because the constructor is protected.
 */
using System;

namespace SQLite4Unity3d
{
    public class SQLiteException : Exception
	{
        protected SQLiteException (SQLite3.Result r, string message) : base(message)
        {
            Result = r;
        }

        public SQLite3.Result Result { get; private set; }

		public static SQLiteException New (SQLite3.Result r, string message)
		{
			return new SQLiteException (r, message);
		}
	}
}
