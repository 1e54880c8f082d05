using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace DalneNex.Connect.AutoCAD.FenmeRen.Properties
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
                    resourceMan = new ResourceManager("DalneNex.Connect.AutoCAD.FenmeRen.Properties.Resources", typeof(Resources).Assembly);

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static Bitmap Grills_icon_16x16 => (Bitmap)ResourceManager.GetObject("Grills_icon_16x16", resourceCulture);

        internal static Bitmap Grills_icon_32x32 => (Bitmap)ResourceManager.GetObject("Grills_icon_32x32", resourceCulture);

        internal static Bitmap logo_mcst_fenmeren => (Bitmap)ResourceManager.GetObject("logo_mcst_fenmeren", resourceCulture);

        internal static Bitmap Roof_cowls_icon_16x16 => (Bitmap)ResourceManager.GetObject("Roof_cowls_icon_16x16", resourceCulture);

        internal static Bitmap Roof_cowls_icon_32x32 => (Bitmap)ResourceManager.GetObject("Roof_cowls_icon_32x32", resourceCulture);

        internal static Bitmap Wall_device_icon_16x16 => (Bitmap)ResourceManager.GetObject("Wall_device_icon_16x16", resourceCulture);

        internal static Bitmap Wall_device_icon_32x32 => (Bitmap)ResourceManager.GetObject("Wall_device_icon_32x32", resourceCulture);
    }
}
