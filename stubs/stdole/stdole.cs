// Stand-in for the OLE Automation library stdole (not available off Windows): this is not the real library.
// Only the picture type that the add-ins pass to the Office host (button pictures, ribbon images).
using System.Runtime.InteropServices;

namespace stdole
{
    /// <summary>An OLE picture as handed to the Office host.</summary>
    [Guid("7BF80981-BF32-101A-8BBB-00AA00300CAB")]
    public interface IPictureDisp
    {
    }

    /// <summary>
    /// A picture made from a System.Drawing image; what a caller hands on where the platform cannot build an
    /// OLE picture (Mono's AxHost.GetIPictureDispFromPicture is not implemented).
    /// </summary>
    public class StdPicture : IPictureDisp
    {
        public StdPicture(System.Drawing.Image image)
        {
            Image = image;
        }

        public System.Drawing.Image Image { get; private set; }
    }
}
