// Replacement for the outside library XFrame: the caller that posts a request packet to the
// data service and reads its answer.
using System;
using System.Net;
using System.Text;
using Xparts.QPYun.Contract.Data;

namespace XFrame
{
    public abstract class ServerCaller
    {
        private readonly string _url;

        protected ServerCaller(string url) { _url = url; }

        /// <summary>Posts the request; a service that cannot be reached answers State -1 with the reason.</summary>
        public ResponsePacket Entrance(RequestPacket request)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    return ResponsePacket.FromXml(client.UploadString(_url, request.ToXml()));
                }
            }
            catch (Exception ex)
            {
                return new ResponsePacket { State = -1, Message = ex.Message };
            }
        }
    }
}
