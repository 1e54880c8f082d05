/*
 * Registers classes from two other assemblies into a Castle Windsor container, selected by
 * namespace pattern, each as a transient component exposed through its default interfaces. Each
 * assembly name is paired with namespace suffixes. An empty suffix selects the assembly's root
 * namespace exactly. A trailing asterisk selects by prefix. Any other suffix selects one namespace
 * exactly. Before registering, each class is checked with the kernel's HasComponent, and classes
 * for which that reports true are skipped.
 */
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using System.Collections.Generic;
using Castle.MicroKernel.SubSystems.Configuration;

namespace BelviLix.AutoDesign.Engine.Adapter.Module
{
    public class DependencyInstaller : IWindsorInstaller
    {
        /// <summary>
        /// Keys are assembly names passed to FromAssemblyNamed. Values are namespace suffixes
        /// relative to that name, and every entry shown is a wildcard.
        /// </summary>
        private static Dictionary<string, string[]> Dependencies { get; } = new Dictionary<string, string[]>()
        {
            { "BelviLix.AutoDesign.Engine", new [] { "Services*", "Models*", "Factories*" } },
            { "BelviLix.AutoDesign.Math", new [] { "Services*", "Models*", "Factories*" } }
        };

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            foreach (KeyValuePair<string, string[]> dependency in Dependencies)
            {
                string assembly = dependency.Key;
                foreach (string nameSpace in dependency.Value)
                {
                    // An empty suffix means classes declared directly in the assembly's root
                    // namespace, for example "BelviLix.AutoDesign.Math" itself, not its sub
                    // namespaces.
                    if (string.IsNullOrEmpty(nameSpace))
                    {
                        string ns = assembly;
                        container.Register(Classes.FromAssemblyNamed(assembly)
                                                  .Where(c => c?.Namespace == ns && !container.Kernel.HasComponent(c))
                                                  .WithService.DefaultInterfaces()
                                                  .LifestyleTransient());
                    }
                    else if (nameSpace.EndsWith("*")) // Wildcard
                    {
                        // Prefix match: "Services*" gives "BelviLix.AutoDesign.Engine.Services",
                        // which also matches "...Engine.ServicesX" as well as sub namespaces.
                        string ns = assembly + "." + nameSpace.Trim('*');
                        container.Register(Classes.FromAssemblyNamed(assembly)
                                                  .Where(c => c?.Namespace?.StartsWith(ns) == true && !container.Kernel.HasComponent(c))
                                                  .WithService.DefaultInterfaces()
                                                  .LifestyleTransient());
                    }
                    else // Exact namespace match, not affecting sub namespaces
                    {
                        // Example: a suffix "Models" would give "BelviLix.AutoDesign.Math.Models"
                        // and match only that namespace.
                        string ns = assembly + "." + nameSpace;
                        container.Register(Classes.FromAssemblyNamed(assembly)
                                                  .Where(c => c?.Namespace == ns && !container.Kernel.HasComponent(c))
                                                  .WithService.DefaultInterfaces()
                                                  .LifestyleTransient());
                    }
                }
            }
        }
    }
}
