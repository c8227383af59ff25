/*
 * Serves URL loads whose scheme has a registered CEF scheme handler factory by plugging into the
 * Foundation URL loading system as an NSUrlProtocol. The loading system asks canInitWithRequest,
 * builds an instance through the exported initializer, then calls StartLoading, which creates a
 * resource handler and lets it process the request with a callback. The handler's Continue builds
 * the HTTP response once and starts a read loop on the thread pool. Each round of that loop pushes
 * one chunk to the client and then waits on dataReady for the next Continue. Client notifications
 * are always posted to the main thread, and a stop makes the next loop round close the stream and
 * report an error.
 */
using System;
using System.Threading;
using System.IO;
using Foundation;
using AppKit;
using WebKit;
using MacApi;
using ObjCRuntime;

namespace Xilium.CefGlue
{
    [Register("CefUrlProtocol")]
    public class CefUrlProtocol : NSUrlProtocol
    {
        /// <summary>
        /// Selector handle, resolved once, for the initializer that the constructor sends by hand.
        /// </summary>
        static readonly IntPtr initWithRequestSelectorHandle = ObjCRuntime.Selector.GetHandle("initWithRequest:cachedResponse:client:");

        /// <summary>
        /// Set by StopLoading and read by the read loop; once true, the next ReadResponse round
        /// closes the stream and reports cancellation instead of reading.
        /// </summary>
        bool stopped;
        /// <summary>
        /// Upper limit asked of the handler for each read: 1024 * 64 = 65536 bytes.
        /// </summary>
        const int BufferSize = 1024 * 64;
        const string HTTP_1_1 = "HTTP/1.1";
        const string ContentTypeHeader = "Content-Type";
        const string CacheControlHeader = "Cache-Control";
        const string NoCache = "no-cache";
        const string InitWithRequestSignature = "initWithRequest:cachedResponse:client:";

        /// <summary>
        /// Callback handed to every readResponse call; its Continue releases dataReady and its
        /// Cancel stops loading.
        /// </summary>
        CefCallback readCallback;
        CefResourceHandler handler;
        /// <summary>
        /// Non-null once ProcessRequest_Continue has run, which turns later Continue calls into
        /// no-ops and tells ProcessRequest_Cancel that a response was already sent.
        /// </summary>
        CefResponse response;
        NSHttpUrlResponse resp;
        /// <summary>
        /// One stream the handler writes into across all reads; it grows with each chunk and is
        /// closed when the loop ends.
        /// </summary>
        MemoryStream stream;
        // Each wait takes one Continue (or the stop), so a read after it waits for the next one.
        AutoResetEvent dataReady = new AutoResetEvent(false);

        /// <summary>
        /// Claims a request only when its URL scheme, lowercased, is a key of CefRuntime.factories;
        /// a missing URL or scheme gives false. For example, a scheme of "App" matches a key "app".
        /// </summary>
        [Export("canInitWithRequest:")]
        public static bool canInitWithRequest(NSUrlRequest request)
        {
            string lower = request.Url?.Scheme?.ToLowerInvariant();
            return (null != lower && CefRuntime.factories.ContainsKey(lower));
        }

        /// <summary>
        /// Returns the request itself when it is already mutable, otherwise a mutable copy.
        /// </summary>
        [Export("canonicalRequestForRequest:")]
        public static NSUrlRequest GetCanonicalRequest(NSUrlRequest request)
        {
            return request as NSMutableUrlRequest ?? (NSUrlRequest)request.MutableCopy();
        }

        /// <summary>
        /// Built with NSObjectFlag.Empty so no default init runs, then sends
        /// initWithRequest:cachedResponse:client: itself and stores the returned handle. The
        /// message goes straight to the object for the registered class, or to the superclass when
        /// a further managed subclass is in use. A null cachedResponse is passed as a zero handle.
        /// </summary>
        [Export(InitWithRequestSignature)]
        public CefUrlProtocol(NSUrlRequest request, NSCachedUrlResponse cachedResponse, NSObject client) : base(NSObjectFlag.Empty)
        {
            if (IsDirectBinding)
            {
                Handle = Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr(this.Handle, initWithRequestSelectorHandle, request.Handle, (cachedResponse != null) ? cachedResponse.Handle : IntPtr.Zero, client.Handle);
            }
            else
            {
                Handle = Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr(this.SuperHandle, initWithRequestSelectorHandle, request.Handle, (cachedResponse != null) ? cachedResponse.Handle : IntPtr.Zero, client.Handle);
            }
        }

        public override void StartLoading()
        {
            // When no factory matches, the factory returns no handler, or processRequest returns
            // false, the load is finished on the main thread with no response or data and then
            // marked stopped.
            CefSchemeHandlerFactory factory;
            // The lookup lowercases the scheme, as canInitWithRequest does.
            if (CefRuntime.factories.TryGetValue(Request.Url.Scheme.ToLowerInvariant(), out factory))
            {
                var allevoRequest = CefRequest.FromNative(Request, null);
                handler = factory.create(null, null, Request.Url.Scheme, allevoRequest);
                if (handler != null)
                {
                    CefCallback cb = new CefCallback(new CefUrlProtocolCallback(ProcessRequest_Continue, ProcessRequest_Cancel));
                    var result = handler.processRequest(allevoRequest, cb);
                    // A true return means the handler now owns the request and will call cb's
                    // Continue or Cancel later, so nothing more is done here.
                    if (result)
                    {
                        return;
                    }
                }
            }
            this.BeginInvokeOnMainThread(() =>
            {
                Client.FinishedLoading(this);
            });
            StopLoading();
        }

        /// <summary>
        /// Marks the load stopped and signals dataReady, so a read loop blocked in WaitOne wakes,
        /// queues one more round and ends.
        /// </summary>
        public override void StopLoading()
        {
            stopped = true;
            dataReady.Set();
        }

        internal void ProcessRequest_Continue()
        {
            // Only the first Continue builds the response and starts the read loop; repeats are
            // ignored.
            if (response != null)
            {
                return;
            }
            response = CefResponse.Create();
            long responseLength;
            string redirectUrl;
            handler.getResponseHeaders(response, out responseLength, out redirectUrl);
            NSMutableDictionary headers = new NSMutableDictionary();
            if (response.MimeType != null)
            {
                headers.Add((NSString)ContentTypeHeader, (NSString)response.MimeType);
            }
            // The response always carries Cache-Control: no-cache and the handler's status code;
            // Content-Type is added only when a MIME type is set.
            headers.Add((NSString)CacheControlHeader, (NSString)NoCache);
            resp = new NSHttpUrlResponse(this.Request.Url, (nint)response.Status, HTTP_1_1, headers);
            this.BeginInvokeOnMainThread(() =>
            {
                Client.ReceivedResponse(this, resp, NSUrlCacheStoragePolicy.NotAllowed);
            });
            stream = new MemoryStream();
            // The read loop gets its own callback, so its Continue calls feed dataReady rather
            // than re-entering this method.
            readCallback = new CefCallback(new CefUrlProtocolCallback(ReadResponse_Continue, ReadResponse_Cancel));
            ThreadPool.QueueUserWorkItem(ReadResponse);
        }

        internal void ProcessRequest_Cancel()
        {
            StopLoading();
            // Before any response no read runs to report the end, so the failure is reported here.
            if (response == null)
            {
                this.BeginInvokeOnMainThread(() =>
                {
                    Client.FailedWithError(this, new NSError((NSString)"Request cancelled by the user", 0, new NSDictionary()));
                });
            }
        }

        /// <summary>
        /// One round of the read loop, run on a thread pool thread. While not stopped and the
        /// handler returns true, it sends the chunk just written, if any, blocks until the next
        /// Continue or a stop, then queues the next round. A false return or a stop closes the
        /// stream and reports on the main thread: an error if stopped, a finished load otherwise.
        /// </summary>
        internal void ReadResponse(object o)
        {
            int bytesRead;
            if (!stopped && handler.readResponse(stream, BufferSize, out bytesRead, readCallback))
            {
                if (bytesRead > 0)
                {
                    // Rewinds by the bytes just written so only this chunk is read out. For 100
                    // bytes read, the position moves back 100 bytes.
                    stream.Seek(-bytesRead, SeekOrigin.Current);
                    NSData data = NSData.FromStream(stream);
                    this.BeginInvokeOnMainThread(() =>
                    {
                        Client.DataLoaded(this, data);
                    });
                }
                // Blocks this pool thread until readCallback's Continue or StopLoading signals; if
                // the handler never calls Continue for this round, the loop waits here until a
                // stop.
                dataReady.WaitOne();
                ThreadPool.QueueUserWorkItem(ReadResponse);
                return;
            }
            stream.Close();
            this.BeginInvokeOnMainThread(() =>
            {
                if (stopped)
                {
                    Client.FailedWithError(this, new NSError((NSString)"Request cancelled by the user", 0, new NSDictionary()));
                    return;
                }
                Client.FinishedLoading(this);
            });
        }

        internal void ReadResponse_Continue()
        {
            dataReady.Set();
        }

        internal void ReadResponse_Cancel()
        {
            StopLoading();
        }

        internal void Cancel(CefRequest request, CefResourceHandler handler)
        {
            StopLoading();
        }
    }

    /// <summary>
    /// Adapts a pair of delegates to ICefCallback so a CefCallback can drive CefUrlProtocol's
    /// request and read steps; a null delegate makes that call a no-op.
    /// </summary>
    internal class CefUrlProtocolCallback : ICefCallback
    {
        System.Action continueDelegate;
        System.Action cancelDelegate;

        public CefUrlProtocolCallback(System.Action continueDelegate, System.Action cancelDelegate)
        {
            this.continueDelegate = continueDelegate;
            this.cancelDelegate = cancelDelegate;
        }

        public void Continue()
        {
            if (continueDelegate != null)
            {
                continueDelegate();
            }
        }

        public void Cancel()
        {
            if (cancelDelegate != null)
            {
                cancelDelegate();
            }
        }
    }
}
