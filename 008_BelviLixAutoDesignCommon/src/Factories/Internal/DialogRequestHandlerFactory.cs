/*
 * Chooses the dialog request handler provider for a DialogTechType, resolving it from the shared
 * DIContainer instance. The parameterless Create reads the static, settable DefaultDialogTechUsed
 * at each call, so a change affects only later calls. None resolves DoNothingService and Forms
 * resolves IFormsDialogProvider. Wpf and Console throw NotImplementedException, and any other
 * value throws ArgumentOutOfRangeException.
 */
using System;
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.Common.Interfaces.Services.Dialogs;
using BelviLix.AutoDesign.Common.Services;
using BelviLix.AutoDesign.Common.Services.Internal;

namespace BelviLix.AutoDesign.Common.Factories.Internal
{
    internal static class DialogRequestHandlerFactory
    {
        public static DialogTechType DefaultDialogTechUsed { get; set; }

        /// <summary>
        /// Re-read on every access, so each Create resolves from whatever DIContainer.Instance
        /// currently returns.
        /// </summary>
        private static IDIContainer Container => DIContainer.Instance;

        public static IDialogRequestHandlerProvider Create() => Create(DefaultDialogTechUsed);

        public static IDialogRequestHandlerProvider Create(DialogTechType type)
        {
            switch (type)
            {
                case DialogTechType.None:
                    return Container.Resolve<DoNothingService>();

                case DialogTechType.Forms:
                    return Container.Resolve<IFormsDialogProvider>();

                case DialogTechType.Wpf:
                case DialogTechType.Console:
                    throw new NotImplementedException($"{nameof(DialogRequestHandlerFactory)}.{nameof(Create)}() is missing implementation for '{type:G}'.");

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
