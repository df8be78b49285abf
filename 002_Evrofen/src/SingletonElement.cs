/*
 * Gives each deriving type one static Instance, set to itself when Constructor runs and cleared by
 * Dispose. A later construction replaces an earlier one.
 */
using System;

using Evrofen;
using DorvoRix;

public abstract class SingletonElement<T> : Element, IDisposable
 where T : Element
{
    private static T _instance = null;

    protected SingletonElement() { }

    public static T Instance => _instance;

    public override void Constructor()
    {
        _instance = this as T;
    }

    public virtual void Dispose()
    {
        _instance = null;
    }
}
