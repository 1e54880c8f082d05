/*
 * Builds the automatic design router by resolving each of its eight dependencies from a DI
 * container when Create is called.
 */
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Feedback.Interfaces.Factories;
using BelviLix.AutoDesign.Feedback.Services;
using BelviLix.AutoDesign.Logic.Services;
using BelviLix.AutoDesign.Models.Preparations.Interfaces.Services;

namespace BelviLix.AutoDesign.Logic.Factories.Internal
{
    /// <summary>
    /// Builds the router from the services its installers registered: the preparations, the
    /// feedback, and both engine generations.
    /// </summary>
    public class AutomaticDesignRouterFactory
    {
        /// <summary>
        /// The factory keeps the container rather than resolving early, so registrations made after
        /// construction still reach Create.
        /// </summary>
        public AutomaticDesignRouterFactory(IDIContainer container)
        {
            Container = container;
        }

        private IDIContainer Container { get; }

        /// <summary>
        /// Each call resolves afresh and returns a new router, passing the SyveRia adapter service
        /// before the generation-2 engine service.
        /// </summary>
        public AutomaticDesignRouter Create() =>
            new AutomaticDesignRouter(
                Container.Resolve<IAppServices>(),
                Container.Resolve<MADResultFactory>(),
                Container.Resolve<IMADParameterPreparationService>(),
                Container.Resolve<IMADResultPreparationService>(),
                Container.Resolve<IFeedbackFactory>(),
                Container.Resolve<IFeedbackService>(),
                Container.Resolve<SyveRia.Adapter.Interfaces.IAutoDesignService>(),
                Container.Resolve<Engine.Adapter.Interfaces.Services.IAutoDesignService>());
    }
}
