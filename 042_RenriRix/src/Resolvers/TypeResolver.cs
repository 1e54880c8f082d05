using RenriRix.Handlers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace RenriRix.Resolvers
{
    /// <summary>
    /// Answers type-resolve requests from two maps keyed by full type name: dynamically loaded
    /// embedded assemblies first, then referenced assemblies.
    /// </summary>
    public static class TypeResolver
    {
        private static Dictionary<string, Assembly> TypeToDynamicAssemblyMapping { get; set; } = new Dictionary<string, Assembly>();

        /// <summary>
        /// Filled only by InitTypeToReferencedAssemblyMapping; a null value marks a name found in
        /// more than one assembly.
        /// </summary>
        private static Dictionary<string, Assembly> TypeToReferencedAssemblyMapping { get; set; } = new Dictionary<string, Assembly>();

        public static void InitTypeResolver()
        {
            AppDomain.CurrentDomain.TypeResolve += OnTypeResolveHandler;
        }

        private static void InitTypeToReferencedAssemblyMapping()
        {
            int assemblyCount = 0;
            int typeCount = 0;

            foreach (var refAssemblyName in  Assembly.GetExecutingAssembly().GetReferencedAssemblies())
            {
                assemblyCount++;
                var assembly = Assembly.Load(refAssemblyName);

                foreach (var type in assembly.GetTypes())
                {
                    typeCount++;

                    if (TypeToReferencedAssemblyMapping.ContainsKey(type.FullName ?? throw new InvalidOperationException("type.FullName is null!")))
                    {
                        // avoid adding twice by marking it as null,
                        // so if the same type is found in multiple assemblies it will not resolve, we think that is safer
                        TypeToReferencedAssemblyMapping[type.FullName] = null;
                    }
                    else
                    {
                        TypeToReferencedAssemblyMapping.Add(type.FullName, assembly);
                    }
                }
            }

            ErrorHandler.LogError($"Type resolver counted {assemblyCount} referenced assemblies (by Controller) with {typeCount} types combined.", Enums.ErrorLevel.INFO);
        }

        /// <summary>
        /// Answers only inside connect code and only for calls from frames whose file name contains
        /// "MagiCloud", or, in Connect, when no frame comes from a "_ForGALSAREN" assembly; otherwise
        /// null lets other handlers resolve.
        /// </summary>
        private static Assembly OnTypeResolveHandler(object sender, ResolveEventArgs args)
        {
            if (!ConfigManager.IsInsideConnectCode)
            {
                return null;
            }

            bool isMagiCloudInStack = IsAssemblyInStackTrace("MagiCloud");
            bool isTargetAssemblyInStack = IsAssemblyInStackTrace(AssemblyResolver.TargetAssemblyPostfix); //isTargetAssemblyInStack is necessary because otherwise the other ADDins will try to resolve their assemblies

            //If it is not a MagiCloud-related objects and it is not a Connect-related type then skip with null
            if (!(isMagiCloudInStack || (ConfigManager.Runtime.IsConnect && !isTargetAssemblyInStack)))
            {
                return null;
            }

            // args.Name is matched exactly against the full type names stored as keys.
            var key = args.Name;

            if (TypeToDynamicAssemblyMapping.ContainsKey(key))
            {
                return TypeToDynamicAssemblyMapping[key];
            }

            if (TypeToReferencedAssemblyMapping.ContainsKey(key))
            {
                return TypeToReferencedAssemblyMapping[key];
            }

            return null;
        }

        public static bool TryAddAssemblyTypes(Assembly assembly)
        {
            try
            {
                AddAssemblyTypes(assembly);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// Adds the dynamically loaded assembly types.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        public static void AddAssemblyTypes(Assembly assembly)
        {
            //Check whether we have done this before
            if (TypeToDynamicAssemblyMapping.Values.Contains(assembly))
            {
                return;
            }

            foreach (var type in assembly.GetTypes())
            {
                if (TypeToDynamicAssemblyMapping.ContainsKey(type.FullName))
                {
                    if (TypeToDynamicAssemblyMapping[type.FullName].GetName().Version < assembly.GetName().Version)
                    {
                        TypeToDynamicAssemblyMapping[type.FullName] = assembly;
                    }
                }
                else
                {
                    TypeToDynamicAssemblyMapping.Add(type.FullName, assembly);
                }
            }
        }

        /// <summary>
        /// Skips this method's own frames and the caller's frame, then matches the partial name
        /// against source file names, which exist only where debug symbols are available.
        /// </summary>
        private static bool IsAssemblyInStackTrace(string partialName)
        {
            return new StackTrace(true).GetFrames().SkipWhile(f => f.GetMethod().Name == nameof(IsAssemblyInStackTrace)).Skip(1).ToList()
                    .Exists(f => f?.GetFileName()?.Contains(partialName) ?? false);
        }
    }
}
