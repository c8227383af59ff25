/*
 * Declares the delegate type for events raised when a page changes.
 */
using System;

namespace Xilium.CefGlue.Common
{
    public delegate void PageChangedEventHandler(object sender, EventArgs e);
}
