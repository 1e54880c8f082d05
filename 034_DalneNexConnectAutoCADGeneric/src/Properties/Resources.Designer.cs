// The module's strongly typed resources (the images are blank placeholders in Resources.resx).
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DalneNex.Connect.AutoCAD.Generic.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("DalneNex.Connect.AutoCAD.Generic.Properties.Resources", typeof(Resources).Assembly);

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static Bitmap BelviLix_Cloud => (Bitmap)ResourceManager.GetObject("BelviLix_Cloud", resourceCulture);

        internal static Bitmap Mollier_16x16 => (Bitmap)ResourceManager.GetObject("Mollier_16x16", resourceCulture);

        internal static Bitmap Mollier_32x32 => (Bitmap)ResourceManager.GetObject("Mollier_32x32", resourceCulture);

        internal static string Mollier => ResourceManager.GetString("Mollier", resourceCulture);

        internal static string MollierTooltip => ResourceManager.GetString("MollierTooltip", resourceCulture);
    }
}
