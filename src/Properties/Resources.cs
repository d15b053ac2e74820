using System.Drawing;

namespace Highlight.Properties
{
    /// <summary>
    /// The images embedded in Highlight.dll.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The menu icon, a blank 16x16 placeholder.
        /// </summary>
        internal static Bitmap highlight
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Highlight.Properties.highlight.png"));
            }
        }
    }
}
