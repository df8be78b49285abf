/*
 * Registers and unregisters typed callbacks, one generic method each way.
 */
using System;

namespace Evrofen
{
    public interface IPhysicEventHandler
    {
        void RegisterHandler<T>(Action<T> handler);
        void UnregisterHandler<T>(Action<T> handler);
    }
}
