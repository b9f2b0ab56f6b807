/*
 * Finds listener methods by reflection, stores them in a registry keyed by event type, and sends
 * an event to each matching listener in descending priority order. Lookup matches every registered
 * key that the event type is assignable to, so a listener registered for a base event also
 * receives derived events. The instances that own listener methods are fetched from
 * DependencyManager at dispatch time, and a listener whose owner is not found is skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SelraTix.Commons.Events
{
    internal class ApplicationEventMulticaster
    {
        #region Fields
        private readonly ApplicationEventRegistry _eventRegistry = new ApplicationEventRegistry();
        #endregion

        internal void LoadEventListeners(String assemblyName)
        {
            // Scans only concrete types from an already loaded assembly with this simple name,
            // whose full name starts with that name and which implement INotifyPropertyChanged.
            // Each EventListenerAttribute on an instance method becomes one registration under its
            // Event type.
            AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => x.GetName().Name.Equals(assemblyName))
                .SelectMany(x => x.GetTypes())
                .Where(x => !x.IsAbstract)
                .Where(x => x.FullName.StartsWith(assemblyName))
                .Where(x => typeof (INotifyPropertyChanged).IsAssignableFrom(x))
                .ForEach(x =>
                {
                    foreach (var method in x.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
                    {
                        foreach (var attribute in method.GetCustomAttributes().OfType<EventListenerAttribute>())
                        {
                            ApplicationEventListenerRef eventListenerRef = new ApplicationEventListenerRef(x,
                                attribute, method);
                            _eventRegistry.Register(attribute.Event, eventListenerRef);
                        }
                    }
                });
        }

        internal void MulticastEvent(ApplicationEvent appEvent)
        {
            // OrderByDescending is a stable sort, so listeners with equal priority keep the order
            // in which Find returned them.
            var orderedListeners = _eventRegistry.Find(appEvent.GetType())
                .OrderByDescending(x => x.Attribute.Priority)
                .ToList();
            
            ExecuteListeners(orderedListeners, appEvent);
        }

        internal int CountListeners<T>() where T : ApplicationEvent
        {
            return _eventRegistry.Find(typeof(T)).Count();
        }

        #region Private Methods
        private void ExecuteListeners(IEnumerable<ApplicationEventListenerRef> orderedListeners, ApplicationEvent appEvent)
        {
            foreach (var listener in orderedListeners)
            {
                object owner = DependencyManager.Find(listener.Owner);
                if(owner != null)
                {
                    // A listener that takes any parameters is passed the event as its only
                    // argument; a listener with no parameters is invoked with no arguments.
                    if (listener.MethodInfo.GetParameters().IsNotEmpty())
                    {
                        listener.MethodInfo.Invoke(owner, new []{appEvent});
                    }
                    else
                    {
                        listener.MethodInfo.Invoke(owner, null);
                    }
                }
            }
        }
        #endregion
    }

    internal class ApplicationEventRegistry
    {
        #region Fields
        private readonly MultiMap<Type, ApplicationEventListenerRef> eventContainer = new MultiMap<Type, ApplicationEventListenerRef>();
        private readonly object safeLock = new object();
        #endregion

        internal ApplicationEventRegistry()
        {
            
        }

        #region Public Methods
        internal void Register(Type type, ApplicationEventListenerRef eventReference)
        {
            lock (safeLock)
            {
                eventContainer.Put(type, eventReference);
            }
        }

        internal void Deregister(Type type)
        {
            lock (safeLock)
            {
                eventContainer.Remove(type);
            }
        }

        internal IEnumerable<ApplicationEventListenerRef> Find(Type type)
        {
            lock (safeLock)
            {
                // A new list is built on each call, so callers iterate over a snapshot outside the
                // registry lock.
                List<ApplicationEventListenerRef> eventListeners = new List<ApplicationEventListenerRef>();
                // we need to find subtypes
                foreach (var key in eventContainer.Keys)
                {
                    // Example: with keys ApplicationEvent and a subtype E, finding E returns the
                    // listeners of both keys, while finding ApplicationEvent returns only those of
                    // the base key.
                    if (key.IsAssignableFrom(type))
                    {
                        eventListeners.AddRange(eventContainer[key]);
                    }
                }

                return eventListeners;
            }
        }
        #endregion
    }
}
