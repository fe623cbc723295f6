using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace BrileDor
{
    /// <summary>
    /// The part's resources: the strings of Resource1.resx, the frame, gauge and chart bitmaps (embedded PNGs,
    /// Resources/*.png, plain placeholders) and the LCD digit font
    /// (DejaVu Sans Mono Bold from Debian's fonts-dejavu-core, embedded at build time in place of the original font).
    /// </summary>
    internal class Resource1
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new Manager();
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string MSG_ERROR_SERVER_LOGIN_FAILED { get { return ResourceManager.GetString("MSG_ERROR_SERVER_LOGIN_FAILED", Culture); } }
        internal static string MSG_ERROR_FAILED_INIT_MAACCESS { get { return ResourceManager.GetString("MSG_ERROR_FAILED_INIT_MAACCESS", Culture); } }
        internal static string MSG_ERROR_DASHBOARD_NOT_AVAILABLE { get { return ResourceManager.GetString("MSG_ERROR_DASHBOARD_NOT_AVAILABLE", Culture); } }
        internal static string MSG_ERROR_DASHBOARD_NOT_AVAILABLE_FOR_WIRELESS { get { return ResourceManager.GetString("MSG_ERROR_DASHBOARD_NOT_AVAILABLE_FOR_WIRELESS", Culture); } }
        internal static string Error_Page_HTML { get { return ResourceManager.GetString("Error_Page_HTML", Culture); } }
        internal static string DashboardPageTemplate_MobileAccess { get { return ResourceManager.GetString("DashboardPageTemplate_MobileAccess", Culture); } }

        internal static Bitmap linearBandBg { get { return (Bitmap)ResourceManager.GetObject("linearBandBg", Culture); } }
        internal static Bitmap thermo_bgTop { get { return (Bitmap)ResourceManager.GetObject("thermo_bgTop", Culture); } }
        internal static Bitmap thermo_alarm { get { return (Bitmap)ResourceManager.GetObject("thermo_alarm", Culture); } }
        internal static Bitmap thermo_bgBottom { get { return (Bitmap)ResourceManager.GetObject("thermo_bgBottom", Culture); } }
        internal static byte[] DS_DIGIB { get { return (byte[])ResourceManager.GetObject("DS_DIGIB", Culture); } }

        /// <summary>Strings from the compiled resx; a bitmap or the font from the embedded file of that name.</summary>
        private class Manager : ResourceManager
        {
            public Manager() : base("BrileDor.Resource1", typeof(Resource1).Assembly)
            {
            }

            public override object GetObject(string name, CultureInfo culture)
            {
                Assembly assembly = typeof(Resource1).Assembly;
                Stream stream = assembly.GetManifestResourceStream("BrileDor.Resources." + name + ".png");
                if (stream != null)
                {
                    // GDI+ reads the image from its stream as it is drawn, so the stream stays open with it.
                    return new Bitmap(stream);
                }
                stream = assembly.GetManifestResourceStream("BrileDor.Resources." + name + ".ttf");
                if (stream != null)
                {
                    using (stream)
                    {
                        MemoryStream bytes = new MemoryStream();
                        stream.CopyTo(bytes);
                        return bytes.ToArray();
                    }
                }
                return base.GetObject(name, culture);
            }
        }
    }
}
