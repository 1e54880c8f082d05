/*
 * Castle Windsor installer that registers this assembly's classes by namespace, each against its
 * default interfaces: classes under Service.Services as singletons, and those under
 * Service.Factories and Service.Models as transients. A static set of containers blocks a second
 * install into the same container. After registration, the module's error text is added to the
 * shared resource service.
 */
using System.Collections.Generic;
using System.Reflection;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.ML.Service.Extensions.Internal;
using BelviLix.AutoDesign.ML.Service.Enum.Internal;

namespace BelviLix.AutoDesign.ML.Service.Module;

public class Installer : IWindsorInstaller
{
    #region Private

    #region Properties

    private IWindsorContainer Container { get; set; }
    private IDIContainer MADContainer { get; set; }
    private const string ModuleRootNamespace = "Service";
    /// <summary>
    /// Static, so the duplicate-install check spans every Installer instance.
    /// </summary>
    private static HashSet<IWindsorContainer> InstalledToContainers { get; } = new();
    private static List<Type> Unresolvable { get; } = new();
    private static List<Type> HasCustomResolve { get; } = new();
    #endregion

    #endregion

    #region IWindsorInstaller

    public void Install(IWindsorContainer container, IConfigurationStore store)
    {
        if (InstalledToContainers.Contains(container))
        {
            throw new InvalidOperationException($"{nameof(Service)} module dependencies cannot be installed twice to the same container!");
        }

        InstalledToContainers.Add(container);

        // The match is a substring test, so BelviLix.AutoDesign.ML.Service.Services qualifies, and
        // so do namespaces nested below it.
        container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
            .Where(c => c.Namespace!.Contains($"{ModuleRootNamespace}.Services") && CanResolve(c))
            .WithService.DefaultInterfaces().LifestyleSingleton());

        container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
            .Where(c => c.Namespace!.Contains($"{ModuleRootNamespace}.Factories") && CanResolve(c))
            .WithService.DefaultInterfaces().LifestyleTransient());

        container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
            .Where(c => c.Namespace!.Contains($"{ModuleRootNamespace}.Models") && CanResolve(c))
            .WithService.DefaultInterfaces().LifestyleTransient());

        InitializeModuleResources();
    }

    #endregion

    #region Helpers

    /// <summary>
    /// A type is registered only if it is in neither exclusion list.
    /// </summary>
    private bool CanResolve(Type type)
    {
        return !Unresolvable.Contains(type) && !HasCustomResolve.Contains(type);
    }

    private void InitializeModuleResources()
    {
        // Uses the global DIContainer rather than the container being installed, and registers
        // under the key MLSRV-PYTHON_COMMAND_FAILED.
        DIContainer.Instance.Resolve<IResourceService>().Register(ErrorCode.PYTHON_COMMAND_FAILED, () => Resources.ErrorPythonCommandFailed);
    }

    #endregion
}
