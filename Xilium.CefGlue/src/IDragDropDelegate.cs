using AppKit;

namespace Xilium.CefGlue
{
    // IDragDropDelegate - used for CefWebView to expose certain drag & drop behavior and events.
    public interface IDragDropDelegate
    {
        /// <summary>
        /// Each method receives the view so an implementation can call its Base method for default
        /// handling.
        /// </summary>
        bool PrepareForDragOperation(CefWebView wiew, NSDraggingInfo sender);
        bool PerformDragOperation(CefWebView wiew, NSDraggingInfo sender);
        NSDragOperation DraggingEntered(CefWebView wiew, NSDraggingInfo sender);
        NSDragOperation DraggingUpdated(CefWebView wiew, NSDraggingInfo sender);
        void DraggingExited(CefWebView wiew, NSDraggingInfo sender);
    }
}
