/*
 * Hooks the app domain's assembly-resolve event so that, only inside connect code, a missing
 * assembly is loaded first from a resource embedded in the executing assembly and otherwise from
 * that assembly's own reference list. Assemblies taken from resources are passed to TypeResolver
 * so their types can later be found by name. InitAssemblyResolver must run before the failing load
 * for the handler to be asked.
 */
using System;
using System.Linq;
using System.Reflection;

namespace RenriRix.Resolvers
{
    public static class AssemblyResolver
    {
        public static void InitAssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomainOnAssemblyResolve;
        }

        private static Assembly CurrentDomainOnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();

            // Outside connect code null is returned, so other handlers or the default probing
            // decide.
            if (!ConfigManager.IsInsideConnectCode)
            {
                return null;
            }

            var argsAssemblyName = new AssemblyName(args.Name);

            // For example, an executing assembly named "X_ForGALSAREN" asking for "Y" looks up resource
            // "X.EmbeddedLibraries.Y.dll".
            var assemblyName = executingAssembly.GetName().Name.Replace(TargetAssemblyPostfix, string.Empty) + ".EmbeddedLibraries." + argsAssemblyName.Name + ".dll";

            using (var stream = executingAssembly.GetManifestResourceStream(assemblyName))
            {
                if (stream != null)
                {
                    var assemblyData = new byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);

                    var assemblyResult = Assembly.Load(assemblyData);

                    TypeResolver.TryAddAssemblyTypes(assemblyResult);

                    return assemblyResult;
                }
            }

            // A reference matches by simple name at an equal or higher version, so a reference at
            // 2.1 answers a request for 2.0 but not for 3.0.
            var referencedAssemblyname =
                executingAssembly.GetReferencedAssemblies().FirstOrDefault(
                    a => a.Name == argsAssemblyName.Name && a.Version >= argsAssemblyName.Version);

            return referencedAssemblyname == null
                ? null
                : Assembly.Load(referencedAssemblyname.FullName);
        }

        /// <summary>
        /// Stripped from the executing assembly's name to form the resource prefix; TypeResolver
        /// also searches stack frame file names for it.
        /// </summary>
        public static string TargetAssemblyPostfix = "_ForGALSAREN";
    }
}
