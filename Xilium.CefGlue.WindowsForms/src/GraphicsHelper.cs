/*
 * Scales physical pixel points to 96-DPI logical points, using the screen DPI read once in the
 * static constructor.
 */
using System.Drawing;

namespace Xilium.CefGlue.WindowsForms
{
	internal class GraphicsHelper
	{
		public static float DpiX
		{
			get;
			private set;
		}

		public static float DpiY
		{
			get;
			private set;
		}

		public static Point DivideByDpi(Point point)
		{
			// At 144 DPI, an x of 300 becomes 300 * 96 / 144 = 200.
			return new Point((int)((double)(point.X * 96) / DpiX), (int)((double)(point.Y * 96) / DpiY));
		}

		static GraphicsHelper()
		{
			using (Graphics graphics = Graphics.FromHwnd(System.IntPtr.Zero))
			{
				DpiX = graphics.DpiX;
				DpiY = graphics.DpiY;
			}
		}
	}
}
