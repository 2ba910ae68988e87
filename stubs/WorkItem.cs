/*
 * Stand-in for the host framework's work item (not to be had here): a container of services,
 * looked up by type.
 */
using System;
using System.Collections.Generic;

namespace Datev.Framework.WorkItemModel
{
    public class WorkItem
    {
        public ServiceCollection Services { get; } = new ServiceCollection();
    }

    public class ServiceCollection
    {
        private readonly Dictionary<Type, object> dienste = new Dictionary<Type, object>();

        public void Add<T>(T dienst)
        {
            dienste[typeof(T)] = dienst;
        }

        public T Get<T>()
        {
            object dienst;
            return dienste.TryGetValue(typeof(T), out dienst) ? (T)dienst : default(T);
        }
    }
}
