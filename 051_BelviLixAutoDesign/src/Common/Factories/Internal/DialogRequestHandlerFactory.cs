/*
 * Chooses the dialog request handler for a DialogTechType by resolving it from the DI container.
 * The parameterless Create uses the settable DefaultDialogTechUsed, so that property must be set
 * first whenever its default enum value is not the wanted one. Only None and Forms yield a
 * handler.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Internal;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class DialogRequestHandlerFactory
    {
        #region Properties

        /// <summary>
        /// Static and mutable: changing it affects every later parameterless Create call
        /// process-wide.
        /// </summary>
        public static DialogTechType DefaultDialogTechUsed { get; set; }

        static Interfaces.Services.IDIContainer Container => DIContainer.Instance;

        #endregion


        #region Public API

        public static IDialogRequestHandlerProvider Create()
        {
            return Create(DefaultDialogTechUsed);
        }

        public static IDialogRequestHandlerProvider Create(DialogTechType type)
        {
            switch (type)
            {
            case DialogTechType.None:
                // Resolved as the concrete DoNothingService type, not through an interface.
                return Container.Resolve<DoNothingService>();
            case DialogTechType.Forms:
                return Container.Resolve<IFormsDialogProvider>();
            case DialogTechType.Wpf:
            // Wpf and Console fall through to the same NotImplementedException, which names the
            // requested type.
            case DialogTechType.Console:
                throw new NotImplementedException($"{nameof(DialogRequestHandlerFactory)}.Create() is missing implementation for '{type:G}'.");
            default:
                // Reached only for values outside the declared enum members.
                throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
