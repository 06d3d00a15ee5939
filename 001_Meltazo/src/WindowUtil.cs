using System;
using System.Windows;

namespace Meltazo
{
    public static class WindowUtil
    {
        /// <summary>
        /// Where the page frame sits inside the main window, set once the window is loaded.
        /// </summary>
        public static Point PagePosition { get; private set; }

        public static void SetPagePosition(Point APoint)
        {
            PagePosition = APoint;
        }
    }
}
