// Placeholder for the SQLite4Unity3d namespace until its stand-in (SQLite handed on to a NuGet SQLite package) lands:
// Setting.cs and RemoteSetting.cs import the namespace without using a type from it. Delete this file then.
namespace SQLite4Unity3d
{
}
