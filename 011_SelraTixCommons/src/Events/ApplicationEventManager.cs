/*
 * Publishes application events through a multicaster unless the event's type is suppressed for the
 * calling thread or for all threads. Suppression matches by assignability, so suppressing a base
 * event type also blocks every event derived from it. Every public operation runs under one lock,
 * so publishing, listener loading and suppression changes are serialized across threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SelraTix.Commons.Events
{
    public class ApplicationEventManager : IApplicationEventManager
    {
        #region Fields
        private readonly ApplicationEventMulticaster _multicaster = new ApplicationEventMulticaster();
        /// <summary>
        /// Each thread's set is created on its first suppress call; a thread that has never
        /// suppressed anything sees null here.
        /// </summary>
        private readonly ThreadLocal<HashSet<Type>> _suppressPerThread = new ThreadLocal<HashSet<Type>>();
        private readonly HashSet<Type> _suppressForAll = new HashSet<Type>();
        private object _lock = new object();
        #endregion

        public void PublishEvent(ApplicationEvent appEvent)
        {
            lock (_lock)
            {
                // Listeners run while the lock is held. A listener that publishes another event
                // re-enters the lock on the same thread, which Monitor allows, but other threads
                // wait until every listener has finished.
                if (!IsSuppressedForThread(appEvent) && !IsSuppressedForAllThreads(appEvent))
                {
                    _multicaster.MulticastEvent(appEvent);
                }
            }
        }

        public int CountListeners<T>() where T : ApplicationEvent
        {
            lock (_lock)
            {
                return _multicaster.CountListeners<T>();
            }
        }

        public void LoadEventListeners(string assemblyName)
        {
            lock (_lock)
            {
                _multicaster.LoadEventListeners(assemblyName);
            }
        }
    
        public void SuppressEventForThread<T>() where T : ApplicationEvent
        {
            lock (_lock)
            {
                if (_suppressPerThread.Value == null)
                {
                    _suppressPerThread.Value = new HashSet<Type>();
                }
                _suppressPerThread.Value.Add(typeof(T));    
            }
        }

        public void UnsuppressEventForThread<T>() where T : ApplicationEvent
        {
            lock (_lock)
            {
                // Removes only the exact type given, so a base type that was suppressed separately
                // still blocks this type.
                if (_suppressPerThread.Value != null)
                {
                    _suppressPerThread.Value.Remove(typeof(T));
                }
            }
        }

        public void SuppressForAllThreads<T>() where T : ApplicationEvent
        {
            lock (_lock)
            {
                _suppressForAll.Add(typeof(T));
            }
        }

        public void UnsuppressForAllThreads<T>() where T : ApplicationEvent
        {
            lock (_lock)
            {
                _suppressForAll.Remove(typeof(T));
            }
        }


        private bool IsSuppressedForThread(ApplicationEvent appEvent)
        {
            var suppressedList = _suppressPerThread.Value;
            if (suppressedList == null)
            {
                return false;
            }

            return suppressedList.Where(type => type.IsAssignableFrom(appEvent.GetType())).Any();
        }

        private bool IsSuppressedForAllThreads(ApplicationEvent appEvent)
        {
            return _suppressForAll.Where(type => type.IsAssignableFrom(appEvent.GetType())).Any();
        }
    
    }
}
