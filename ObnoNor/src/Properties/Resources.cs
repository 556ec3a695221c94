using System.Drawing;

namespace ObnoNor.Properties
{
    /// <summary>
    /// The program's images. Their art is not part of this source, so each is a blank placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap qcomport64 { get { return new Bitmap(16, 16); } }
        internal static Bitmap Logo { get { return new Bitmap(16, 16); } }
        internal static Bitmap ToolStripMenuItem { get { return new Bitmap(16, 16); } }
        internal static Bitmap arrow_rotate_clockwise { get { return new Bitmap(16, 16); } }
        internal static Bitmap GreenLight { get { return new Bitmap(16, 16); } }
    }
}
