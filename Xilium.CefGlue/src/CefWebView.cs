/*
 * WebKit view whose drag-and-drop handling can be taken over by an IDragDropDelegate: each of the
 * five drag callbacks goes to the delegate when one is set, and to WebView's own handling
 * otherwise. The Base methods reach WebView's handling directly, so a delegate can do its own work
 * and then fall back to the default. The view also keeps its selection while inactive and, when
 * made editable, makes links open only with Shift.
 */
using Foundation;
using AppKit;
using WebKit;
using WinApi;
using ObjCRuntime;
using MacApi;

namespace Xilium.CefGlue
{
    //
    // CustomWebView - provides an additional hook for Drag & Drop in Allevo TV.
    // Also allows us to set custom behaviors specific to Allevo TV for when when editable is set true.
    //
    public class CefWebView : WebView
    {
        /// <summary>
        /// When null, every drag callback uses WebView's default handling.
        /// </summary>
        public IDragDropDelegate DragDropDelegate { get; set; }

        public override bool PrepareForDragOperation(NSDraggingInfo sender)
        {
            if (DragDropDelegate != null)
            {
                return DragDropDelegate.PrepareForDragOperation(this, sender);
            }
            else
            {
                return base.PrepareForDragOperation(sender);
            }
        }

        /// <summary>
        /// Calls WebView's implementation even when a delegate is set; a delegate calling
        /// PrepareForDragOperation instead would come back into itself.
        /// </summary>
        public bool BasePrepareForDragOperation(NSDraggingInfo sender)
        {
            return base.PrepareForDragOperation(sender);
        }

        public override bool PerformDragOperation(NSDraggingInfo sender)
        {
            if (DragDropDelegate != null)
            {
                return DragDropDelegate.PerformDragOperation(this, sender);
            }
            else
            {
                return base.PerformDragOperation(sender);
            }
        }

        public bool BasePerformDragOperation(NSDraggingInfo sender)
        {
            return base.PerformDragOperation(sender);
        }

        public override NSDragOperation DraggingEntered(NSDraggingInfo sender)
        {
            if (DragDropDelegate != null)
            {
                return DragDropDelegate.DraggingEntered(this, sender);
            }
            else
            {
                return base.DraggingEntered(sender);
            }
        }

        public NSDragOperation BaseDraggingEntered(NSDraggingInfo sender)
        {
            return base.DraggingEntered(sender);
        }

        public override NSDragOperation DraggingUpdated (NSDraggingInfo sender)
        {
            if (DragDropDelegate != null)
            {
                return DragDropDelegate.DraggingUpdated(this, sender);
            }
            else
            {
                return base.DraggingUpdated(sender);
            }
        }

        public NSDragOperation BaseDraggingUpdated(NSDraggingInfo sender)
        {
            return base.DraggingUpdated(sender);
        }

        public override void DraggingExited (NSDraggingInfo sender)
        {
            if (DragDropDelegate != null)
            {
                DragDropDelegate.DraggingExited(this, sender);
            }
            else
            {
                base.DraggingExited(sender);
            }
        }

        public void BaseDraggingExited(NSDraggingInfo sender)
        {
            base.DraggingExited(sender);
        }

        public override bool MaintainsInactiveSelection
        {
            get
            {
                return true; // fix for copy not working after an app deactivation
            }
        }

        // Overriding Editable below so we have a chance to make the required LinkBehavior change below.
        public override bool Editable
        {
            get
            {
                return base.Editable;
            }
            set
            {
                // Do not single-click navigate away from an editable WebView.
                if (value)
                {
                    // The link behavior is only changed when turning editing on; turning it off
                    // leaves the OnlyLiveWithShiftKey setting in place.
                    Preferences.SetEditableLinkBehavior(WebKitEditableLinkBehavior.OnlyLiveWithShiftKey);
                }
                base.Editable = value;
            }
        }
    }
}
