/*
 * Registers this assembly's own classes with the Windsor container and fills the shared resource
 * service with the texts that error results and info messages are built from. Classes are picked
 * by namespace text: those under Logic.Services become singletons, those under Logic.Factories and
 * Logic.Models are transient, each exposed through its default interfaces. Types listed in
 * HasCustomResolve are skipped by these scans and registered by hand instead, the router through
 * its factory. After registration, InitializeModuleResources maps each ErrorCode to a friendly
 * text and, for most codes, a developer sentence, and each MessageCode to an info text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Logic.Enums.Internal;
using BelviLix.AutoDesign.Logic.Extensions.Internal;
using BelviLix.AutoDesign.Logic.Factories;
using BelviLix.AutoDesign.Logic.Factories.Internal;
using BelviLix.AutoDesign.Logic.Interfaces.Services;
using BelviLix.AutoDesign.Logic.Services;

namespace BelviLix.AutoDesign.Logic.Module;

/// <summary>
/// Dependency installer for the module.
/// </summary>
/// <remarks>
/// Main technical responsibility is to register the dependencies from this module itself
/// that are not otherwise configured via <see cref="DependencyInstaller"/>.
/// </remarks>
public class Installer : IWindsorInstaller
{
    /// <summary>
    /// nameof yields just "Logic", so the namespace filters below match on the substrings
    /// "Logic.Services", "Logic.Factories" and "Logic.Models" rather than on full namespace names.
    /// </summary>
    private const string ModuleRootNamespace = nameof(Logic);

    private IWindsorContainer Container { get; set; }

    /// <summary>
    /// Static and empty here; any type added to it is left out of every namespace scan, since
    /// CanResolve checks it.
    /// </summary>
    private static List<Type> Unresolvable { get; } = new();

    /// <summary>
    /// Types that the scans must skip because they are registered explicitly below;
    /// MADResultFactory, for one, sits in Logic.Factories and would otherwise be registered by the
    /// Factories scan as well as by its own Component line.
    /// </summary>
    private static List<Type> HasCustomResolve { get; } = new()
    {
        typeof(IAutomaticDesignRouter),
        typeof(AutomaticDesignRouter),
        typeof(MADResultFactory),
        typeof(AutomaticDesignRouterFactory)
    };

    /// <inheritdoc/>
    public void Install(IWindsorContainer container, IConfigurationStore store)
    {
        Container = container;

        // Services are singletons, so every resolve of one of their interfaces returns the same
        // instance for the lifetime of the container.
        container.Register(
            Classes
                .FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Services") && CanResolve(c))
                .WithService.DefaultInterfaces()
                .LifestyleSingleton());

        // The factory method runs at each resolve, not now, so AutomaticDesignRouterFactory only
        // has to be registered by the time the router is first resolved; with the transient
        // lifestyle each resolve gets a new router from Create.
        container.Register(
            Component
                .For<IAutomaticDesignRouter>()
                .UsingFactoryMethod(() => container.Resolve<AutomaticDesignRouterFactory>().Create())
                .LifestyleTransient());

        container.Register(
            Classes
                .FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Factories") && CanResolve(c))
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

        // Registered under the concrete class with no interface, so callers resolve
        // MADResultFactory itself; transient, so each resolve builds a new instance.
        container.Register(Component.For<MADResultFactory>().LifestyleTransient());
        container.Register(Component.For<AutomaticDesignRouterFactory>().LifestyleTransient());

        container.Register(
            Classes
                .FromAssembly(Assembly.GetExecutingAssembly())
                .Where(c => c.Namespace.Contains($"{ModuleRootNamespace}.Models") && CanResolve(c))
                .WithService.DefaultInterfaces()
                .LifestyleTransient());

        InitializeModuleResources();
    }

    private bool CanResolve(Type type)
    {
        // A type is scanned in only if it is in neither list; Contains compares Type objects, so
        // listing an interface does not exclude the classes that implement it.
        return !Unresolvable.Contains(type) && !HasCustomResolve.Contains(type);
    }

    private void InitializeModuleResources()
    {
        // Resolved from the static DIContainer.Instance rather than from the container argument,
        // so an IResourceService must already be resolvable there when Install runs.
        IResourceService resourceService = DIContainer.Instance.Resolve<IResourceService>();

        // Each text is given as a lambda, so the Resources property is read only when the lambda
        // is invoked; MADResultFactory asks for these texts through GetTextResource, localized for
        // FriendlyMessage and unlocalized as the start of DeveloperMessage.
        resourceService.Register(ErrorCode.PARAMETER_MISSING, () => Resources.ErrorParameterMissing);
        resourceService.Register(ErrorCode.PARAMETER_DESERIALIZATION_FAILED, () => Resources.ErrorParameterDeserializationFailed);
        resourceService.Register(ErrorCode.LOCALIZATION_FAILED, () => Resources.ErrorLocalizationFailed);
        resourceService.Register(ErrorCode.PARAMETER_VALIDATION_FAILED, () => Resources.ErrorParameterValidationFailed);
        resourceService.Register(ErrorCode.PARAMETER_INVALID, () => Resources.ErrorParameterInvalid);
        resourceService.Register(ErrorCode.PARAMETER_PREPARATION_FAILED, () => Resources.ErrorParameterPreparationFailed);
        resourceService.Register(ErrorCode.OPERATION_FAILED, () => Resources.ErrorOperationFailed);
        resourceService.Register(ErrorCode.RESULT_PREPARATION_FAILED, () => Resources.ErrorResultPreparationFailed);
        resourceService.Register(ErrorCode.RESULT_VALIDATION_FAILED, () => Resources.ErrorResultValidationFailed);
        resourceService.Register(ErrorCode.VALIDATION_ERROR_UPDATE_FAILED, () => Resources.ErrorValidationErrorUpdateFailed);
        resourceService.Register(ErrorCode.RESULT_SERIALIZATION_FAILED, () => Resources.ErrorResultSerializationFailed);
        resourceService.Register(ErrorCode.FATAL_ERROR_IN_API_LOGIC, () => Resources.FatalErrorDefault);
        resourceService.Register(ErrorCode.ROUTING_FAILED, () => Resources.ErrorRoutingFailed);
        resourceService.Register(ErrorCode.PARAMETER_FEEDBACK_FAILED, () => Resources.ErrorParameterFeedbackFailed);
        resourceService.Register(ErrorCode.RESULT_FEEDBACK_FAILED, () => Resources.ErrorResultFeedbackFailed);
        resourceService.Register(ErrorCode.TELEMETRY_SEND_FAILED, () => Resources.ErrorTelemetrySendFailed);

        // These sentences feed MADResultFactory.GetAdditionalDeveloperMessage and are appended
        // after a space, so a PARAMETER_INVALID error carries its base text followed by the
        // sentence pointing to the validation errors. Five of the sixteen codes above get no
        // sentence here: LOCALIZATION_FAILED, VALIDATION_ERROR_UPDATE_FAILED,
        // PARAMETER_FEEDBACK_FAILED, RESULT_FEEDBACK_FAILED and TELEMETRY_SEND_FAILED; for them
        // the factory adds a postfix only if the service returns non-empty text.
        resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_MISSING, () => "No parameter (JSON) was given for the operation.");
        resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_DESERIALIZATION_FAILED, () => $"Parameter JSON deserialization has failed. There might be issues in the JSON.");
        resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_VALIDATION_FAILED, () => $"Parameter validation check itself has failed unexpectedly.");
        resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_INVALID, () => $"Parameter was invalid according to the validators. Please check the validation errors for more information.");
        resourceService.RegisterDeveloperMessage(ErrorCode.PARAMETER_PREPARATION_FAILED, () => $"Parameter preparation has failed unexpectedly.");
        resourceService.RegisterDeveloperMessage(ErrorCode.OPERATION_FAILED, () => $"Automatic design operation has failed unexpectedly.");
        resourceService.RegisterDeveloperMessage(ErrorCode.RESULT_VALIDATION_FAILED, () => $"Result validation check itself has failed unexpectedly.");
        resourceService.RegisterDeveloperMessage(ErrorCode.RESULT_PREPARATION_FAILED, () => $"Result preparation has failed unexpectedly.");
        resourceService.RegisterDeveloperMessage(ErrorCode.RESULT_SERIALIZATION_FAILED, () => $"Result serialization to JSON has failed unexpectedly.");
        resourceService.RegisterDeveloperMessage(ErrorCode.FATAL_ERROR_IN_API_LOGIC, () => $"A fatal error has occurred which is most likely due a bug in the MAD Logic.");
        resourceService.RegisterDeveloperMessage(ErrorCode.ROUTING_FAILED, () => $"Routing logic has failed unexpectedly.");

        // Info texts are keyed by MessageCode through the same Register call, covering steps of
        // the main logic flow such as deserialization, validation, preparation, routing,
        // serialization and feedback, plus module start-up and telemetry.
        resourceService.Register(MessageCode.GENERIC, () => Resources.InfoDefault);
        resourceService.Register(MessageCode.INITIALIZING_MODULE, () => Resources.InfoInitializingModule);
        resourceService.Register(MessageCode.MAIN_LOGIC_ROUTING_REQUESTED_SERIALIZED, () => Resources.InfoRoutingRequestedSerialized);
        resourceService.Register(MessageCode.MAIN_LOGIC_ROUTING_REQUESTED, () => Resources.InfoRoutingRequested);
        resourceService.Register(MessageCode.MAIN_LOGIC_PARAMETER_DESERIALIZATION, () => Resources.InfoParameterDeserialization);
        resourceService.Register(MessageCode.MAIN_LOGIC_PARAMETER_SERIALIZATION, () => Resources.InfoParameterSerialization);
        resourceService.Register(MessageCode.MAIN_LOGIC_PARAMETER_VALIDATION, () => Resources.InfoParameterValidation);
        resourceService.Register(MessageCode.MAIN_LOGIC_PARAMETER_PREPARATION, () => Resources.InfoParameterPreparation);
        resourceService.Register(MessageCode.MAIN_LOGIC_ACTUAL_ROUTING, () => Resources.InfoStartingRouting);
        resourceService.Register(MessageCode.MAIN_LOGIC_RESULT_PREPARATION, () => Resources.InfoResultPreparation);
        resourceService.Register(MessageCode.MAIN_LOGIC_RESULT_VALIDATION, () => Resources.InfoResultValidation);
        resourceService.Register(MessageCode.MAIN_LOGIC_RESULT_SERIALIZATION, () => Resources.InfoResultSerialization);
        resourceService.Register(MessageCode.MAIN_LOGIC_ERROR_RESULT, () => Resources.InfoResultError);
        resourceService.Register(MessageCode.MAIN_LOGIC_ERROR_RESULT_FALLBACK, () => Resources.InfoResultErrorFallback);
        resourceService.Register(MessageCode.MAIN_LOGIC_PARAMETER_FEEDBACK, () => Resources.InfoParameterFeedbackSend);
        resourceService.Register(MessageCode.MAIN_LOGIC_RESULT_FEEDBACK, () => Resources.InfoResultFeedbackSend);
        resourceService.Register(MessageCode.TELEMETRY_SEND, () => Resources.InfoTelemetrySend);
    }
}
