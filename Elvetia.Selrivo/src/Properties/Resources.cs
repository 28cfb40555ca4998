using System.Drawing;

namespace FlussiAcnSelrivo.Properties
{
    /// <summary>
    /// The buttons' images. The art is not part of this source: each one is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap document_out => new Bitmap(16, 16);
        internal static Bitmap gear_view => new Bitmap(16, 16);
        internal static Bitmap printer3 => new Bitmap(16, 16);
    }
}
