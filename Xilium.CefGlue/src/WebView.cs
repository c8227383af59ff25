// Hand-copied until this bug is fixed: https://github.com/xamarin/maccore/issues/257
using System;
using Foundation;
using CoreGraphics;
using AppKit;
using WebKit;
using ObjCRuntime;
using MacApi;

namespace Xilium.CefGlue
{
    /// <summary>
    /// Extension methods that send WebKit selectors by hand and do nothing when the receiver does
    /// not respond to them, so a missing selector is skipped rather than raising an Objective-C
    /// exception.
    /// </summary>
    public static class WebViewExtensions
    {
        public static void SetEditableLinkBehavior(this WebPreferences preferences, WebKitEditableLinkBehavior behavior)
        {
            var selector = new Selector("setEditableLinkBehavior:");
            if (preferences.RespondsToSelector(selector))
            {
                // The enum value goes as an int, so OnlyLiveWithShiftKey is sent as 2.
                LibObjc.void_objc_msgSend_Int(preferences.Handle, selector.Handle, (int)behavior);
            }
        }

        public static void StopLoading(this WebView webView, NSObject sender)
        {
            var selector = new Selector("stopLoading:");
            if (webView.RespondsToSelector(selector))
            {
                // A null sender is sent as a zero handle.
                LibObjc.void_objc_msgSend_IntPtr(webView.Handle, selector.Handle, sender != null ? sender.Handle : IntPtr.Zero);
            }
        }
    }

    /// <summary>
    /// Values follow declaration order, 0 to 4, and are sent unchanged to setEditableLinkBehavior:,
    /// so reordering members changes what WebKit receives.
    /// </summary>
    public enum WebKitEditableLinkBehavior
    {
        DefaultBehavior,
        AlwaysLive,
        OnlyLiveWithShiftKey,
        LiveWhenNotFocused,
        NeverLive
    }
}
