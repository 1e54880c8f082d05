// The module's strongly typed resources (the images are blank placeholders in Resources.resx).
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DalneNex.Connect.AutoCAD.Welvidor.Properties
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
                    resourceMan = new ResourceManager("DalneNex.Connect.AutoCAD.Welvidor.Properties.Resources", typeof(Resources).Assembly);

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

        internal static Bitmap Search_16x16 => (Bitmap)ResourceManager.GetObject("Search_16x16", resourceCulture);

        internal static Bitmap Search_32x32 => (Bitmap)ResourceManager.GetObject("Search_32x32", resourceCulture);

        internal static Bitmap Reload_16x16 => (Bitmap)ResourceManager.GetObject("Reload_16x16", resourceCulture);

        internal static Bitmap Reload_32x32 => (Bitmap)ResourceManager.GetObject("Reload_32x32", resourceCulture);

        internal static Bitmap About_16x16 => (Bitmap)ResourceManager.GetObject("About_16x16", resourceCulture);

        internal static Bitmap OnlineHelp_16x16 => (Bitmap)ResourceManager.GetObject("OnlineHelp_16x16", resourceCulture);

        internal static Bitmap Contact_16x16 => (Bitmap)ResourceManager.GetObject("Contact_16x16", resourceCulture);

        internal static Bitmap Settings_16x16 => (Bitmap)ResourceManager.GetObject("Settings_16x16", resourceCulture);
    }
}
