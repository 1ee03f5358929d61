using System.Runtime.InteropServices;

namespace NortaRix.Lib.WPF.Toolkits.MB
{
    /// <summary>
    /// The <see cref="RECT"/> structure defines the coordinates of the upper left and lower right corners of a rectangle.
    /// </summary>
    /// <seealso cref="http://msdn.microsoft.com/en-gb/library/windows/desktop/dd162897%28v=vs.85%29.aspx"/>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        /// <summary>Specifies the x-coordinate of the upper-left corner of the rectangle.</summary>
        public int Left;
        /// <summary>Specifies the y-coordinate of the upper-left corner of the rectangle.</summary>
        public int Top;
        /// <summary>Specifies the x-coordinate of the lower-right corner of the rectangle.</summary>
        public int Right;
        /// <summary>Specifies the y-coordinate of the lower-right corner of the rectangle.</summary>
        public int Bottom;

        /// <summary>
        /// Takes corners, not a size. The width is Right minus Left, so RECT(10, 20, 110, 70) is
        /// 100 wide and 50 tall. Sequential layout keeps the four ints in this order for native
        /// calls.
        /// </summary>
        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    /// <summary>
    /// The SIZE structure specifies the width and height of a rectangle.
    /// </summary>
    /// <seealso cref="http://msdn.microsoft.com/en-gb/library/windows/desktop/dd145106%28v=vs.85%29.aspx"/>
    [StructLayout(LayoutKind.Sequential)]
    internal struct SIZE
    {
        /// <summary>The x-extent</summary>
        public int cx;
        /// <summary>The y-extent</summary>
        public int cy;

        /// <summary>
        /// cx is the width and cy the height, so SIZE(100, 50) is 100 wide and 50 tall. The field
        /// order must stay as is to match the native layout.
        /// </summary>
        public SIZE(int cx, int cy)
        {
            this.cx = cx;
            this.cy = cy;
        }
    }   
}
