/*
 * Takes over the window procedure of a CefWebBrowser's child window titled "Chrome Legacy Window"
 * to turn Windows touch and pointer input into left mouse events for the CEF browser host.
 * HookChromeWndProc finds that window, installs ChromeWndProc and registers the window for touch.
 * UnHookChromeWndProc undoes both, and Dispose calls it. ChromeWndProc sends pointer messages to
 * HandlePointerMessage and touch messages to HandleTouchMessage. These turn screen points into
 * DPI-scaled client points and queue the mouse events on the control's thread with BeginInvoke.
 * Anything not handled goes to the saved original procedure.
 */
using JXP.WinAPI;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Xilium.CefGlue.WindowsForms
{
	internal class CefWebTouchHandler : IDisposable
	{
		private IntPtr mChromeWnd = IntPtr.Zero;

		private IntPtr mOldChromeWndProc = IntPtr.Zero;

		/// <summary>
		/// Kept in a field so the delegate stays alive while native code still calls it through the
		/// window.
		/// </summary>
		private WinApi.WndProc mNewChromeWndProc;

		private int touchInputSize;

		private CefWebBrowser core;

		private CefWebTouchHandler()
		{
		}

		public CefWebTouchHandler(CefWebBrowser browser)
		{
			core = browser;
		}

		public void Dispose()
		{
			UnHookChromeWndProc();
			core = null;
		}

		internal void HookChromeWndProc(IntPtr cefWnd)
		{
			// Returns if already hooked, so the handler's own procedure is never saved as the
			// "old" one.
			if (mOldChromeWndProc != IntPtr.Zero)
			{
				return;
			}
			WinApi.FindWindowInfo findWindowInfo = new WinApi.FindWindowInfo();
			mChromeWnd = findWindowInfo.GetChildWinByTitle(cefWnd, "Chrome Legacy Window").Handle;
			// With no matching child window nothing is hooked, and the window procedure is left as
			// it was.
			if (mChromeWnd == IntPtr.Zero)
			{
				return;
			}
			mNewChromeWndProc = ChromeWndProc;
			// Index -4 replaces the window procedure; the previous one is returned and kept for
			// chaining and restoring.
			mOldChromeWndProc = WinApi.SetWindowLong(mChromeWnd, -4, mNewChromeWndProc);
			// A failure during touch registration is swallowed, and the window stays subclassed
			// anyway.
			try
			{
				WinApi.RegisterTouchWindow(mChromeWnd, 0u);
				touchInputSize = Marshal.SizeOf(default(WinApi.TOUCHINPUT));
			}
			catch
			{
			}
		}

		internal void UnHookChromeWndProc()
		{
			try
			{
				if (mChromeWnd != IntPtr.Zero)
				{
					WinApi.UnregisterTouchWindow(mChromeWnd);
				}
			}
			catch
			{
			}
			// The old procedure is restored only if a hook was installed; mChromeWnd itself is
			// never cleared.
			if (mOldChromeWndProc != IntPtr.Zero)
			{
				WinApi.SetWindowLong(mChromeWnd, -4, mOldChromeWndProc);
			}
			mOldChromeWndProc = IntPtr.Zero;
			mNewChromeWndProc = null;
		}

		private IntPtr ChromeWndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			try
			{
				bool handled = false;
				switch (msg)
				{
				case 583:
				case 581:
				case 582:
					handled = HandlePointerMessage(msg, wParam, lParam);
					break;
				case 576:
					handled = HandleTouchMessage(msg, wParam, lParam);
					// A touch message kept from the original procedure has its input handle closed here.
					if (handled) WinApi.CloseTouchInputHandle(lParam);
					break;
				}
				// A handled message returns zero and never reaches the original procedure.
				return handled ? IntPtr.Zero : WinApi.CallWindowProc(mOldChromeWndProc, hWnd, msg, wParam, lParam);
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex);
			}
			// After an exception the message is also not passed on.
			return IntPtr.Zero;
		}

		private bool HandlePointerMessage(int msg, IntPtr wParam, IntPtr lParam)
		{
			// Returning true while the control is gone swallows the message instead of forwarding
			// it.
			if (core == null || core.IsDisposed)
			{
				Console.WriteLine("HandlePointerMessage 空对象，返回不处理");
				return true;
			}
			int pointerId = WinApi.SignedLOWORD(wParam);
			WinApi.POINTER_INPUT_TYPE pointerType;
			if (!WinApi.GetPointerType(pointerId, out pointerType))
			{
				return false;
			}
			// Mouse and pen pointers return false, so the original procedure handles them.
			if (pointerType != WinApi.POINTER_INPUT_TYPE.PT_TOUCH)
			{
				return false;
			}
			WinApi.POINTER_TOUCH_INFO pointerTouchInfo = default(WinApi.POINTER_TOUCH_INFO);
			if (!WinApi.GetPointerTouchInfo(pointerId, ref pointerTouchInfo))
			{
				return false;
			}
			Point screen = new Point(pointerTouchInfo.PointerInfo.PtPixelLocation.x, pointerTouchInfo.PointerInfo.PtPixelLocation.y);
			Point pointClient = GraphicsHelper.DivideByDpi(WinApi.PointToClient(screen, mChromeWnd));
			if (core == null)
			{
				return false;
			}
			// The event is sent later on the control's thread, so disposal is checked again inside
			// the delegate.
			core.BeginInvoke((Action)delegate
			{
				if (core == null || core.IsDisposed)
				{
					Console.WriteLine("core.BeginInvoke 空对象，返回不处理");
				}
				else
				{
					CefMouseEvent cefMouseEvent = new CefMouseEvent();
					cefMouseEvent.X = pointClient.X;
					cefMouseEvent.Y = pointClient.Y;
					cefMouseEvent.Modifiers = CefEventFlags.LeftMouseButton;
					try
					{
						// By this mapping, 582 becomes a left press, 581 a move and 583 a release.
						switch (msg)
						{
						case 582:
							core.Browser.GetHost().SendMouseClickEvent(cefMouseEvent, CefMouseButtonType.Left, false, 1);
							break;
						case 581:
							core.Browser.GetHost().SendMouseMoveEvent(cefMouseEvent, false);
							break;
						case 583:
							core.Browser.GetHost().SendMouseClickEvent(cefMouseEvent, CefMouseButtonType.Left, true, 1);
							break;
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex);
					}
				}
			});
			return true;
		}

		private bool HandleTouchMessage(int msg, IntPtr wParam, IntPtr lParam)
		{
			if (core == null || core.IsDisposed)
			{
				Console.WriteLine("core.BeginInvoke 空对象，返回不处理");
				return true;
			}
			int inputCount = WinApi.SignedLOWORD(wParam);
			// The contact count comes from the low word of wParam, and the array is sized to it.
			WinApi.TOUCHINPUT[] inputs = new WinApi.TOUCHINPUT[inputCount];
			if (!WinApi.GetTouchInputInfo(lParam, inputCount, inputs, touchInputSize))
			{
				return false;
			}
			for (int i = 0; i < inputCount; i++)
			{
				WinApi.TOUCHINPUT input = inputs[i];
				// TOUCHINPUT coordinates are in hundredths of a pixel, so x 150000 becomes screen
				// pixel 1500.
				Point screen = new Point(input.x / 100, input.y / 100);
				Point pointClient = GraphicsHelper.DivideByDpi(WinApi.PointToClient(screen, mChromeWnd));
				if (core == null)
				{
					return false;
				}
				// The delegate captures input and pointClient, which are declared inside the loop,
				// so each queued event keeps its own contact.
				core.BeginInvoke((Action)delegate
				{
					if (core == null || core.IsDisposed)
					{
						Console.WriteLine("core.BeginInvoke1 空对象，返回不处理");
					}
					else
					{
						CefMouseEvent cefMouseEvent = new CefMouseEvent();
						cefMouseEvent.X = pointClient.X;
						cefMouseEvent.Y = pointClient.Y;
						cefMouseEvent.Modifiers = CefEventFlags.LeftMouseButton;
						try
						{
							// The flags are checked in order: bit 2 presses, else bit 4 releases,
							// else bit 1 moves. A contact carrying both 2 and 4 therefore only
							// presses.
							if ((input.dwFlags & 2) != 0)
							{
								core.Browser.GetHost().SendMouseClickEvent(cefMouseEvent, CefMouseButtonType.Left, false, 1);
							}
							else if ((input.dwFlags & 4) != 0)
							{
								core.Browser.GetHost().SendMouseClickEvent(cefMouseEvent, CefMouseButtonType.Left, true, 1);
							}
							else if ((input.dwFlags & 1) != 0)
							{
								core.Browser.GetHost().SendMouseMoveEvent(cefMouseEvent, false);
							}
						}
						catch (Exception ex)
						{
							Trace.WriteLine(ex);
						}
					}
				});
			}
			return true;
		}
	}
}
