// Strongly typed access to the module's texts in Resources.resx.
namespace SyveRia.Adapter
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("SyveRia.Adapter.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string ErrorParameterMissing => ResourceManager.GetString("ErrorParameterMissing", resourceCulture);

        internal static string ErrorParameterInvalid => ResourceManager.GetString("ErrorParameterInvalid", resourceCulture);

        internal static string ErrorParameterConversionFailed => ResourceManager.GetString("ErrorParameterConversionFailed", resourceCulture);

        internal static string ErrorRoutingFailed => ResourceManager.GetString("ErrorRoutingFailed", resourceCulture);

        internal static string ErrorDisplayUIFailed => ResourceManager.GetString("ErrorDisplayUIFailed", resourceCulture);

        internal static string ErrorResultConversionFailed => ResourceManager.GetString("ErrorResultConversionFailed", resourceCulture);

        internal static string ErrorUFHParameterConversionFailed => ResourceManager.GetString("ErrorUFHParameterConversionFailed", resourceCulture);

        internal static string ErrorUFHRoutingFailed => ResourceManager.GetString("ErrorUFHRoutingFailed", resourceCulture);

        internal static string ErrorUFHDisplayUIFailed => ResourceManager.GetString("ErrorUFHDisplayUIFailed", resourceCulture);

        internal static string ErrorUFHResultConversionFailed => ResourceManager.GetString("ErrorUFHResultConversionFailed", resourceCulture);

        internal static string ErrorRADParameterConversionFailed => ResourceManager.GetString("ErrorRADParameterConversionFailed", resourceCulture);

        internal static string ErrorRADRoutingFailed => ResourceManager.GetString("ErrorRADRoutingFailed", resourceCulture);

        internal static string ErrorRADDisplayUIFailed => ResourceManager.GetString("ErrorRADDisplayUIFailed", resourceCulture);

        internal static string ErrorRADResultConversionFailed => ResourceManager.GetString("ErrorRADResultConversionFailed", resourceCulture);

        internal static string InfoRoutingReguested => ResourceManager.GetString("InfoRoutingReguested", resourceCulture);

        internal static string InfoParameterConversion => ResourceManager.GetString("InfoParameterConversion", resourceCulture);

        internal static string InfoRoutingStart => ResourceManager.GetString("InfoRoutingStart", resourceCulture);

        internal static string InfoRoutingEnd => ResourceManager.GetString("InfoRoutingEnd", resourceCulture);

        internal static string InfoResultConversion => ResourceManager.GetString("InfoResultConversion", resourceCulture);
    }
}
