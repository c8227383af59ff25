/*
 * Contract for resuming or cancelling a pending CEF operation.
 */
using System.CodeDom;
using Foundation;
using WebKit;
using MacApi;
using ObjCRuntime;

namespace Xilium.CefGlue
{
    internal interface ICefCallback
    {
        void Continue();

        void Cancel();
    }
}
