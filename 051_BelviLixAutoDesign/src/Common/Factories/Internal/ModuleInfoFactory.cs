/*
 * Produces the module info for the Common module: the assembly running this code, the fixed
 * abbreviation "COMM" and the current application's type. The app type is read through an
 * IRuntimeService that is resolved from the DI container once, at type initialization.
 */
using System.Reflection;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Extensions;
using BelviLix.AutoDesign.Common.Interfaces.Models;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Models;
using BelviLix.AutoDesign.Common.Services;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class ModuleInfoFactory
    {
        #region Properties

        static string CurrentModuleAbbreviation => "COMM";

        static Interfaces.Services.IDIContainer Container => DIContainer.Instance;

        /// <summary>
        /// Resolved once when the class is first used; CurrentApp is read fresh on each Create.
        /// </summary>
        static IRuntimeService RuntimeService { get; }
            = Container.Resolve<IRuntimeService>();

        static AppType CurrentAppType => RuntimeService.CurrentApp.Type;

        static string CurrentAppAbbr => CurrentAppType.ToAbbreviation();

        #endregion


        #region Methods

        internal static IModuleInfo Create()
        {
            // Returns the assembly containing this factory, whichever assembly called Create.
            Assembly moduleAssembly = Assembly.GetExecutingAssembly();
            string moduleAbbr = CurrentModuleAbbreviation;
            // CurrentAppType dereferences CurrentApp, so Create needs the runtime service to have
            // a current app.
            return new ModuleInfo(moduleAssembly, moduleAbbr, CurrentAppType);
        }

        #endregion
    }
}
