/*
 * Registers this assembly's services, factories and models with the Windsor container, then
 * registers the module's error and message texts with the shared resource service. Types are
 * picked by a namespace substring. A class under a namespace containing Feedback.Services becomes
 * a singleton bound to its default interfaces, while Factories and Models classes are transient.
 * CanResolve can exclude types through two static lists, but nothing in this class fills them, so
 * as shown every matched type is registered.
 */
using BelviLix.AutoDesign.Common.Extensions.Internal;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Feedback.Enums.Internal;
using BelviLix.AutoDesign.Feedback.Extensions.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace BelviLix.AutoDesign.Feedback.Module
{
    public class Installer : IWindsorInstaller
    {
        private const string ModuleRootNamespace = "Feedback";

        private IWindsorContainer Container { get; set; }

        // ----------------------------------------------------------------------

        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // The container is stored on the instance. The resource step below resolves from
            // DIContainer.Instance rather than from this parameter.
            Container = container;
            // Substring matching also picks up nested namespaces. For example, classes in
            // BelviLix.AutoDesign.Feedback.Services.Internal would become singletons too.
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                                      .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Services") && CanResolve(c))
                                      .WithService.DefaultInterfaces()
                                      .LifestyleSingleton());
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                                      .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Factories") && CanResolve(c))
                                      .WithService.DefaultInterfaces()
                                      .LifestyleTransient());
            container.Register(Classes.FromAssembly(Assembly.GetExecutingAssembly())
                                      .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Models") && CanResolve(c))
                                      .WithService.DefaultInterfaces()
                                      .LifestyleTransient());
            // Runs after all three registrations. Its resource service comes from
            // DIContainer.Instance, so that container must already provide IResourceService at
            // this point.
            InitializeModuleResources();
        }

        private bool CanResolve(Type type) => !Unresolvable.Contains(type) && !HasCustomResolve.Contains(type);

        private void InitializeModuleResources()
        {
            var resources = DIContainer.Instance.Resolve<IResourceService>();
            // Each text is registered as a delegate, so the resource string is read when the code
            // is looked up, not at install time.
            resources.Register(ErrorCode.FEEDBACK_SEND_FAILED, () => Resources.ErrorFeedbackSendFailed);
            resources.Register(MessageCode.FEEDBACK_DISABLED, () => Resources.InfoFeedbackDisabled);
            resources.Register(MessageCode.PARAMETER_FEEDBACK_DISABLED, () => Resources.InfoParameterFeedbackDisabled);
            resources.Register(MessageCode.RESULT_FEEDBACK_DISABLED, () => Resources.InfoResultFeedbackDisabled);
            resources.Register(MessageCode.ACTIONS_FEEDBACK_DISABLED, () => Resources.InfoActionsFeedbackDisabled);
            resources.Register(MessageCode.FEEDBACK_ATTEMPT_SENDING, () => Resources.InfoFeedbackSend);
            resources.Register(MessageCode.FEEDBACK_SEND_SUCCESSFUL, () => Resources.InfoFeedbackSendSuccessful);
        }

        private static List<Type> Unresolvable { get; } = new List<Type>();
        private static List<Type> HasCustomResolve { get; } = new List<Type>();

    }
}
