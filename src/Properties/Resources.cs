using System.Drawing;

namespace DiskAudit.Properties
{
    /// <summary>
    /// The images used by the menus, the toolbar, the audit tree and the window. The art is
    /// missing: each image is a blank placeholder embedded in the assembly.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap files { get { return Blank(); } }
        internal static Bitmap missing { get { return Blank(); } }
        internal static Bitmap open { get { return Blank(); } }
        internal static Bitmap _new { get { return Blank(); } }
        internal static Bitmap save { get { return Blank(); } }
        internal static Bitmap exit { get { return Blank(); } }
        internal static Bitmap refresh { get { return Blank(); } }
        internal static Bitmap about { get { return Blank(); } }
        internal static Bitmap up { get { return Blank(); } }

        internal static Icon app
        {
            get { return new Icon(typeof(Resources), "app.ico"); }
        }

        /// <summary>
        /// Loads a new copy of the blank 16x16 transparent image.
        /// </summary>
        private static Bitmap Blank()
        {
            return new Bitmap(typeof(Resources), "blank.png");
        }
    }
}
