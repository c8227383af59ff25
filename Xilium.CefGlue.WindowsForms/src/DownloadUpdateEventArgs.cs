/*
 * Copies a download item's id, progress percentage, speed, received byte count and full path into
 * read-only properties when constructed; as a CancelEventArgs it also carries a settable Cancel
 * flag for handlers.
 */
using System;
using System.ComponentModel;

namespace Xilium.CefGlue.WindowsForms
{
    public sealed class DownloadUpdateEventArgs : CancelEventArgs
    {
        readonly uint _id;
        int _percentComplete;
        long _currentSpeed;
        long _bytesReceived;
        string _fullPath = String.Empty;

        /// <summary>
        /// Reads each value once here, so the arguments stay a fixed snapshot even if the download
        /// item later changes.
        /// </summary>
        public DownloadUpdateEventArgs(CefDownloadItem downloadItem)
        {
            _id = downloadItem.Id;
            _percentComplete = downloadItem.PercentComplete;
            _currentSpeed = downloadItem.CurrentSpeed;
            _bytesReceived = downloadItem.ReceivedBytes;
            _fullPath = downloadItem.FullPath;
        }
        public uint ID { get { return _id; }}
        public string DownloadPath { get { return _fullPath; } }
        public long CurrentSpeed { get { return _currentSpeed; } }
        public long BytesRecieved { get { return _bytesReceived; } }
        public int PercentComplete { get { return _percentComplete; } }
    }
}
