/*
 * Holds one object per key type and hands them out by type. Register stores an instance under its
 * runtime type or under a given type, creating it through Activator when only a type is given.
 * Find tries the exact key first and falls back to scanning all instances for assignable ones;
 * every method holds the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelraTix.Commons;

internal class DependencyRegistry
{
    private readonly IDictionary<Type, object> instanceContainer = new SafeKeyAccessDictionary<Type, object>();
    private readonly object safeLock = new();

    internal void Register<T>() where T : class
    {
        lock (safeLock)
        {
            // CreateInstance<T> needs a parameterless constructor; the key is the created type,
            // which is T.
            var instance = Activator.CreateInstance<T>();
            instanceContainer.Add(instance.GetType(), instance);
        }
    }

    internal void Register<T>(params object[] args) where T : class
    {
        lock (safeLock)
        {
            // The args pick the constructor by their runtime types.
            var instance = Activator.CreateInstance(typeof(T), args);
            instanceContainer.Add(instance.GetType(), instance);
        }
    }

    internal void Register(object instance)
    {
        lock (safeLock)
        {
            instanceContainer.Add(instance.GetType(), instance);
        }
    }

    internal void Register(Type type, object instance)
    {
        lock (safeLock)
        {
            // This overload allows keying by an interface or base type, which Find<T> then hits
            // directly.
            instanceContainer.Add(type, instance);
        }
    }

    internal T Find<T>()
        where T : class
    {
        lock (safeLock)
        {
            var result = (T)instanceContainer[typeof(T)];

            // Without an exact-key result, a single assignable instance is returned; two or more
            // throw, and none gives null. FindAll re-enters the lock, which Monitor allows on the
            // same thread.
            if (result == null)
            {
                var allInstances = FindAll<T>();
                if (allInstances.Count() > 1)
                {
                    throw new NotSupportedException(
                        "More than one dependency is registered for type: " + typeof(T)
                    );
                }
                result = allInstances.FirstOrDefault();
            }
            return result;
        }
    }

    internal object Find(Type type)
    {
        lock (safeLock)
        {
            var result = instanceContainer[type];

            if (result == null)
            {
                var allInstances = FindAll(type);
                if (allInstances.Count() > 1)
                {
                    throw new NotSupportedException(
                        "More than one dependency is registered for type: " + type
                    );
                }
                result = allInstances.FirstOrDefault();
            }
            return result;
        }
    }

    internal IEnumerable<T> FindAll<T>()
        where T : class
    {
        lock (safeLock)
        {
            // A new list is filled and returned, so callers can enumerate it after the lock is
            // released.
            var instances = new List<T>();
            foreach (var instance in instanceContainer.Values)
            {
                if (instance is T)
                {
                    instances.Add((T)instance);
                }
            }
            return instances;
        }
    }

    internal IEnumerable<object> FindAll(Type type)
    {
        lock (safeLock)
        {
            var instances = new List<object>();
            foreach (var instance in instanceContainer.Values)
            {
                if (type.IsAssignableFrom(instance.GetType()))
                {
                    instances.Add(instance);
                }
            }
            return instances;
        }
    }
}
