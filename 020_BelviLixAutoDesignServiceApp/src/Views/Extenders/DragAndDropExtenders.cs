/*
 * Provides the FileDropAction attached property for XAML elements. Setting it to FileConversion
 * makes the element accept dropped files; each dropped path is passed to the file converter
 * service and the outcome is logged per file. Other values change nothing. The services are
 * resolved from AppInstaller.Container when the class is first used, so the container must be set
 * up before any element using the property loads, and a failed resolve surfaces as a
 * TypeInitializationException.
 */
using BelviLix.AutoDesign.Common.Enums;
using BelviLix.AutoDesign.ServiceApp.Extensions.Internal;
using BelviLix.AutoDesign.ServiceApp.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Module;
using System.Windows;
using BelviLix.AutoDesign.Common.Interfaces.Services;
using BelviLix.AutoDesign.ServiceApp.Enums.Internal;
using System.Linq;

namespace BelviLix.AutoDesign.ServiceApp.Views.Extenders
{
    internal static class DragAndDropExtenders
    {
        /* FILE CONVERTER */
        private static IFileConverterService fileConverter = AppInstaller.Container.Resolve<IFileConverterService>();
        private static IParameterRotationService parameterRotater = AppInstaller.Container.Resolve<IParameterRotationService>();
        private static IAppServices Services = AppInstaller.Container.Resolve<IAppServices>();

        /// <summary>
        /// Setter.
        /// </summary>
        public static void SetFileDropAction(DependencyObject element, DragAndDropAction value)
            => element.SetValue(FileDropActionProperty, value);

        /// <summary>
        /// Getter.
        /// </summary>
        public static DragAndDropAction GetFileDropAction(DependencyObject element)
            => (DragAndDropAction)element.GetValue(FileDropActionProperty);

        /// <summary>
        /// Register attached property.
        /// </summary>
        public static readonly DependencyProperty FileDropActionProperty
            = DependencyProperty.RegisterAttached("FileDropAction",
                                                  typeof(BelviLix.AutoDesign.ServiceApp.Enums.Internal.DragAndDropAction),

                                                  typeof(DragAndDropExtenders),
                                                  new PropertyMetadata(DragAndDropAction.None, OnFileDropActionChanged));

        /// <summary>
        /// Method to be invoked when attached property is changed on some UI element.
        /// </summary>
        private static void OnFileDropActionChanged(DependencyObject d,
                                                    DependencyPropertyChangedEventArgs e)
        {
            // FILE CONVERSION

            if (e.NewValue?.Equals(DragAndDropAction.FileConversion) is true)
            {
                // Only UIElements can receive drops; other dependency objects are ignored.
                if (d is UIElement uiElement)
                {
                    uiElement.AllowDrop = true;
                    // The handler is attached on each change to FileConversion and is never
                    // detached here, so setting the value again adds another handler.
                    uiElement.Drop += (sender, args) =>
                    {
                        // Drops that carry no file list, such as plain text, are ignored without
                        // logging.
                        if (args.Data?.GetDataPresent(DataFormats.FileDrop) is true)
                        {
                            // The file list arrives as an array of paths; a missing or empty one
                            // is logged as a warning.
                            if (args.Data.GetData(DataFormats.FileDrop) is string[] files &&
                                    files.Any())
                            {
                                files.ToList().ForEach(f =>
                                {
                                    // Files are converted one after another inside the drop
                                    // handler on the UI thread, and the result is logged for each
                                    // one.
                                    var converted = fileConverter.TryConvertFile(f);
                                    Services.Logger.LogMessage($" Converting the file ({f}), status = {converted}");
                                });
                            }
                            else
                            {
                                Services.Logger.LogMessage($" Invalid data \"drop\":", ErrorLevel.Warning);
                            }
                        }
                    };
                }
            }
        }
    }
}
