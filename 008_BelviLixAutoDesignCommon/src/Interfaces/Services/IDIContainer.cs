/*
 * Resolves instances by generic type or by Type object. Extra arguments can be passed as pairs
 * keyed either by name or by Type.
 */
using System;
using System.Collections.Generic;

namespace BelviLix.AutoDesign.Common.Interfaces.Services
{
    public interface IDIContainer
    {
        T Resolve<T>();
        T Resolve<T>(IEnumerable<KeyValuePair<string, object>> args);
        T Resolve<T>(IEnumerable<KeyValuePair<Type, object>> args);

        object Resolve(Type type);
        object Resolve(Type type, IEnumerable<KeyValuePair<string, object>> args);
        object Resolve(Type type, IEnumerable<KeyValuePair<Type, object>> args);
    }
}
