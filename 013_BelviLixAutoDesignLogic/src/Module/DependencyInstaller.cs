/*
 * Registers the classes of three model assemblies with the Windsor container by namespace pattern,
 * then hands the container to the installers of the adapter, engine and feedback modules. Install
 * walks the Dependencies table: each assembly name is paired with namespace parts, and each part
 * becomes one transient registration that exposes the matching classes under their default
 * interfaces. The options given to the constructor are only passed on to the SyveRia adapter's
 * dependency installer.
 */
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Enums;

using SyveRia.Adapter.Module;
using BelviLix.AutoDesign.Engine.Adapter.Module;
using BelviLix.AutoDesign.Feedback.Module;

namespace BelviLix.AutoDesign.Logic.Module;

/// <summary>
/// Dependency installer for the module.
/// </summary>
/// <remarks>
/// Must register all <see cref="Castle.MicroKernel.Registration.IWindsorInstaller"/> (Windsor DI) dependencies of the module.
/// </remarks>
public class DependencyInstaller : IWindsorInstaller
{
    /// <summary>
    /// Keys are assembly names and also the root namespace that parts are appended to; an empty
    /// part means the root namespace itself, and a trailing asterisk means every namespace whose
    /// text begins with the root plus that part.
    /// </summary>
    private static Dictionary<string, string[]> Dependencies { get; } = new Dictionary<string, string[]>
    {
        ["BelviLix.AutoDesign.Models"] = new[]
        {
            string.Empty,           // No sub namespace really
            "Data*"                 // The data namespaces
        },
        ["BelviLix.AutoDesign.Models.Validation"] = new[]
        {
            string.Empty,           // No sub namespace really
            "Validators*"           // The validator namespaces
        },
        ["BelviLix.AutoDesign.Models.Preparations"] = new[]
        {
            "Services*",            // The main services namespaces
            "Models*"               // The main models namespaces
        }
    };

    private ModuleInstallOptions _options;

    /// <summary>
    /// Initializes dependency installer.
	/// </summary>
	public DependencyInstaller(ModuleInstallOptions options)
    {
        _options = options;
    }

    /// <inheritdoc/>
    public void Install(IWindsorContainer container, IConfigurationStore store)
    {
		foreach (KeyValuePair<string, string[]> dependency in Dependencies)
        {
			string assemblyName = dependency.Key;
            foreach (string part in dependency.Value)
            {
                // Empty string means all types in the root namespace of the assembly
                if (string.IsNullOrEmpty(part))
                {
                    // The root namespace must match exactly, so classes in sub-namespaces such as
                    // Data are left to the other parts of the same entry.
                    string @namespace = assemblyName;
                    container
                        .Register(
                            Classes
                                .FromAssemblyNamed(assemblyName)
                                .Where(c => c?.Namespace == @namespace)!
                                .WithService.DefaultInterfaces()
                                .LifestyleTransient());
                }
                else if (part.EndsWith("*"))
                {
                    // Trim drops the asterisk, so "Data*" on BelviLix.AutoDesign.Models gives the
                    // prefix BelviLix.AutoDesign.Models.Data, which StartsWith also matches for
                    // BelviLix.AutoDesign.Models.Data.Result.
                    string @namespace = $"{assemblyName}.{part.Trim('*')}";
                    container
                        .Register(
                            Classes
                                .FromAssemblyNamed(assemblyName)
                                .Where(c => c?.Namespace?.StartsWith(@namespace) == true)
                                .WithService.DefaultInterfaces()
                                .LifestyleTransient());
                }
                else
                {
                    // A part without an asterisk names one exact sub-namespace, and only classes
                    // directly in it are registered.
                    string @namespace = $"{assemblyName}.{part}";
                    container.Register(
                        Classes
                            .FromAssemblyNamed(assemblyName)
                            .Where(c => c?.Namespace == @namespace)
                            .WithService.DefaultInterfaces()
                            .LifestyleTransient());
                }
            }
        }

        // The installers of the other modules run after this module's own scans; only the SyveRia
        // dependency installer takes the install options.
        container.Install(new SyveRia.Adapter.Module.Installer());
        container.Install(new SyveRia.Adapter.Module.DependencyInstaller(_options));

        container.Install(new Engine.Adapter.Module.Installer());
        container.Install(new Engine.Adapter.Module.DependencyInstaller());

        container.Install(new BelviLix.AutoDesign.Feedback.Module.Installer());
    }
}
