/*
 * Holds no state: every Resolve overload forwards to DIContainerAccess.Instance. That property is
 * read again on each call, so any instance follows whichever container is current. The argument
 * overloads pass extra values keyed by name or by type.
 */
using System;
using System.Collections.Generic;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Module;

namespace BelviLix.AutoDesign.Common.Services
{
    /// <summary>
    /// The container every module resolves from: the one Module.Installer last installed into,
    /// reached through Module.DIContainerAccess.
    /// </summary>
    public class DIContainer : IDIContainer
    {
        /// <summary>
        /// Static, so callers can use the current container without creating a DIContainer.
        /// </summary>
        public static IDIContainer Instance => DIContainerAccess.Instance;

        public T Resolve<T>() => Instance.Resolve<T>();
        public T Resolve<T>(IEnumerable<KeyValuePair<string, object>> args) => Instance.Resolve<T>(args);
        public T Resolve<T>(IEnumerable<KeyValuePair<Type, object>> args) => Instance.Resolve<T>(args);

        public object Resolve(Type type) => Instance.Resolve(type);
        public object Resolve(Type type, IEnumerable<KeyValuePair<string, object>> args) => Instance.Resolve(type, args);
        public object Resolve(Type type, IEnumerable<KeyValuePair<Type, object>> args) => Instance.Resolve(type, args);
    }
}
