/*
 * Static entry point to one shared registry, so every registration and lookup in the process goes
 * to the same store. Each method forwards to the registry, which handles locking, construction
 * through Activator and the lookup rules.
 */
using System;
using System.Collections.Generic;

namespace SelraTix.Commons;

public static class DependencyManager
{
    private static readonly DependencyRegistry DependencyRegistry = new();

    public static void Register<T>()
        where T : class
    {
        DependencyRegistry.Register<T>();
    }

    public static void Register<T>(params object[] args)
        where T : class
    {
        DependencyRegistry.Register<T>(args);
    }

    public static void Register(object instance)
    {
        DependencyRegistry.Register(instance);
    }

    public static void Register(Type type, object instance)
    {
        DependencyRegistry.Register(type, instance);
    }

    public static T Find<T>()
        where T : class
    {
        return DependencyRegistry.Find<T>();
    }

    public static object Find(Type type)
    {
        return DependencyRegistry.Find(type);
    }

    public static IEnumerable<T> FindAll<T>()
        where T : class
    {
        return DependencyRegistry.FindAll<T>();
    }
}
