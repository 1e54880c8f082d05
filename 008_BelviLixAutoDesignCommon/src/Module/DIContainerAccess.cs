/*
 * Adapts the Windsor container held by Installer.Container to the IDIContainer interface,
 * resolving by generic type or by Type, optionally with per-call arguments converted into Castle
 * Arguments. Instance resolves the singleton that Installer.Install registers, so the container
 * must be installed before this type's statics are first touched.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Module
{
    // https://github.com/castleproject/Windsor/blob/master/docs/debug-diagnostics.md
    [System.Diagnostics.DebuggerDisplay("Registered={RegisteredCount}")]
    internal class DIContainerAccess : IDIContainer
    {
        /// <summary>
        /// Initialized once, when the type is first used; a later install into a different
        /// container does not refresh it.
        /// </summary>
        public static IDIContainer Instance { get; } = Installer.Container.Resolve<DIContainerAccess>();

        /// <summary>
        /// Counts the components in the kernel's configuration store; yields 0 when no container is
        /// set or the store returns null.
        /// </summary>
        public static int RegisteredCount => WindsorContainer?.Kernel.ConfigurationStore.GetComponents()?.Length ?? 0;

        private static Castle.Windsor.IWindsorContainer WindsorContainer => Installer.Container;

        // by interface/class //
        public T Resolve<T>() => WindsorContainer.Resolve<T>();
        /// <summary>
        /// Null args fall back to a plain resolve; otherwise the pairs are copied into Castle
        /// Arguments, keyed by name here or by type in the next overload, and passed for this one
        /// resolve only.
        /// </summary>
        public T Resolve<T>(IEnumerable<KeyValuePair<string, object>>? args) => args != null ? WindsorContainer.Resolve<T>(ToArguments(args)) : WindsorContainer.Resolve<T>();
        public T Resolve<T>(IEnumerable<KeyValuePair<Type, object>>? args) => args != null ? WindsorContainer.Resolve<T>(ToArguments(args)) : WindsorContainer.Resolve<T>();

        // by type //
        public object Resolve(Type type) => WindsorContainer.Resolve(type);
        public object Resolve(Type type, IEnumerable<KeyValuePair<string, object>>? args) => args != null ? WindsorContainer.Resolve(type, ToArguments(args)) : WindsorContainer.Resolve(type);
        public object Resolve(Type type, IEnumerable<KeyValuePair<Type, object>>? args) => args != null ? WindsorContainer.Resolve(type, ToArguments(args)) : WindsorContainer.Resolve(type);

        private static Castle.MicroKernel.Arguments ToArguments(IEnumerable<KeyValuePair<string, object>> pairs) {
            var args = new Castle.MicroKernel.Arguments();
            foreach(var keyValuePair in pairs) {
                args.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return args;
        }

        private static Castle.MicroKernel.Arguments ToArguments(IEnumerable<KeyValuePair<Type, object>> pairs) {
            var args = new Castle.MicroKernel.Arguments();
            foreach(var keyValuePair in pairs) {
                args.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return args;
        }

        private static Castle.MicroKernel.Arguments ToArguments(IEnumerable<KeyValuePair<object, object>> pairs) {
            var args = new Castle.MicroKernel.Arguments();
            foreach(var keyValuePair in pairs) {
                args.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return args;
        }
    }
}
