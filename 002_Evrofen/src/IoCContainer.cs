/*
 * Maps an abstraction type either to a concrete class, built fresh on each Create call through
 * Activator.CreateInstance, or to a ready instance handed back by Resolve. The two maps are
 * separate, so a type registered only with Register<I, C> still resolves to default, and an
 * instance registered with Register<I>(obj) is never returned by Create.
 */
using System;
using System.Collections.Generic;

public class IoCContainer
{
    private Dictionary<Type, Type> _iocTypeStorage = new Dictionary<Type, Type>();
    private Dictionary<Type, object> _iocObjectStorage = new Dictionary<Type, object>();

    public void Register<I, C>()
    {
        Type interfaceType = typeof(I);
        Type classType = typeof(C);

        if (_iocTypeStorage.ContainsKey(interfaceType))
        {
            _iocTypeStorage[interfaceType] = classType;
        }
        else
        {
            _iocTypeStorage.Add(interfaceType, classType);
        }
    }

    public void Register<I>(object obj)
    {
        Type interfaceType = typeof(I);
        if (_iocObjectStorage.ContainsKey(interfaceType))
        {
            _iocObjectStorage[interfaceType] = obj;
        }
        else
        {
            _iocObjectStorage.Add(interfaceType, obj);
        }
    }

    public I Resolve<I>()
    {
        Type interfaceType = typeof(I);

        if (_iocObjectStorage.ContainsKey(interfaceType))
        {
            return (I)_iocObjectStorage[interfaceType];
        }

        return default(I);
    }

    public I Create<I>()
    {
        // The null literal binds to the params array, so the class is built with its parameterless
        // constructor.
        return Create<I>(null);
    }

    public I Create<I>(params object[] args)
    {
        Type interfaceType = typeof(I);

        if (_iocTypeStorage.ContainsKey(interfaceType))
        {
            Type classType = _iocTypeStorage[interfaceType];
            return (I)Activator.CreateInstance(classType, args);
        }

        return default(I);
    }

    public I Create<I>(I defaultValue, params object[] args)
    {
        Type interfaceType = typeof(I);

        if (_iocTypeStorage.ContainsKey(interfaceType))
        {
            Type classType = _iocTypeStorage[interfaceType];
            return (I)Activator.CreateInstance(classType, args);
        }

        return defaultValue;
    }
}
