/*
 * Wraps three print-service requests and a server-time lookup. Each request method names an action
 * and attaches its own parameters plus the current chain and rent ids from AppUtil. It sends the
 * request through a caller built for the current rent id and AppUtil.PrintSoaUrl, logs the request
 * and response when State is below 1, and returns the response either way, so callers must check
 * State themselves. GetServerDate asks a separate data-center caller for the platform time and
 * keeps a local UTC fallback.
 */
using System;
using Common;
using XFrame;
using XFrame.Util;
using Xparts.QPYun.Contract.Data;
using Xilium.CefGlue.Common;

namespace Xilium.CefGlue.Demo.Prints {
	public class BLLPrint {
		/// <summary>
        /// 获取打印数据,以及打印要求
        /// </summary>
        /// <param name="flagId">单据类型</param>
        /// <param name="docId">单据ID</param>
        /// <param name="rdlcId">打印模板ID</param>
        /// <param name="localversion">本地模板版本号</param>
        /// <param name="isview">不为空时不检查单据状态</param>
        /// <returns></returns>
        public ResponsePacket GetPrintInfo(string flagId, string docId, string rdlcId, string localversion, int isview = 0,string parameterId="") {
            // docId and rdlcId are passed through _c.ToInt, while flagId, localversion and
            // parameterId are sent as given. ShardId comes from the current rent id.
            var request = new RequestPacket("PrintAction.GetPrintInfo");
            request.ShardId = _c.ToInt(AppUtil.CurrentRentId);
            request.SetParameter("flag_id", flagId);
            request.SetParameter("doc_id", _c.ToInt(docId));
            request.SetParameter("rdlc_id",_c.ToInt(rdlcId));
            request.SetParameter("localversion", localversion);//本地模板版本
            request.SetParameter("parameterId", parameterId); //打印模块ID
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("isview", isview);
            var server = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId),AppUtil.PrintSoaUrl);
            var response = server.Entrance(request);
            // When State is below 1, the full request and response text is written to the server
            // log under this method's name, and the response is still returned.
            if (response.State < 1)
                Loger.WriteServerLog("[打印页面读取数据失败]参数:" + request + ",返回结果:" + response, "BLLPrint.GetPrintInfo");
            return response;
        }

        /// <summary>
        /// 获取报表打印数据
        /// </summary>
        /// <param name="flagId">报表标识</param>
        /// <param name="reportid">报表编号</param>
        /// <param name="isview">不为空时不检查单据状态</param>
        /// <param name="parameterId">参数编号</param>
        /// <returns></returns>
        public ResponsePacket GetReportPrintInfo(string flagId, string reportid, string localversion, int isview = 0, string parameterId = "")
        {
            var request = new RequestPacket("PrintAction.GetReportPrintInfo");
            // This has the same shape as GetPrintInfo, but it is keyed by a report id instead of a
            // document id and template id.
            var server = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.PrintSoaUrl);
            request.ShardId = _c.ToInt(AppUtil.CurrentRentId);
            request.SetParameter("flag_id", flagId);
            request.SetParameter("reportid", _c.ToInt(reportid));
            request.SetParameter("localversion", localversion);//本地模板版本
            request.SetParameter("parameterId", parameterId); //打印模块ID
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("isview", isview);
            var response = server.Entrance(request);
            if (response.State < 1)
                Loger.WriteServerLog("[打印页面读取数据失败]参数:" + request + ",返回结果:" + response, "BLLPrint.GetReportPrintInfo");
            return response;
        }

        /// <summary>
        /// 获取打印模板
        /// </summary>
        /// <param name="rdlcId"></param>
        /// <returns></returns>
        public ResponsePacket GetPrintStyle(string rdlcId) {
            var request = new RequestPacket("PrintAction.GetPrintStyleDetail");
            // rdlcId is sent here as the raw string, with only the chain and rent ids beside it.
            request.SetParameter("rdlc_id", rdlcId);
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            var server = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.PrintSoaUrl);
            var response = server.Entrance(request);
            if (response.State < 1)
                Loger.WriteServerLog("[获取打印模板失败]参数:" + request + ",返回结果:" + response, "BLLPrint.GetPrintStyle");
            return response;
        }

        /// <summary>
        /// 获取系统时间
        /// </summary>
        /// <returns></returns>
        public static string GetServerDate() {
            // The method starts from the local clock in UTC as a 14-character yyyyMMddHHmmss
            // string. That value is returned unchanged if the call fails, returns State 0 or
            // below, or throws.
            string date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            try {
                DataCenterServerCaller qCaller = new DataCenterServerCaller();
                var request = new Xparts.QPYun.Contract.Data.RequestPacket("AccountAction.GetPlatformDate");
                request.SetParameter("utc", "1");
                var response = qCaller.Entrance(request);
                if (response.State > 0) {
                    var datetime_str = response.GetStringItemValue("date");
                    //datetime格式为千年虫的格式时给予处理，没有秒，一旦传输到SQL会丢失时间
                    if(datetime_str.Length == 0 || datetime_str.Length < 11) {
                        DateTime datetime_val = _c.ToDateTime(response.GetResultItemValue("date"));
                        date = datetime_val.ToString("yyyyMMddHHmmss");
                    } else {
                        date = response.GetStringItemValue("date");
                    }
                }
            } catch (Exception ex) {
                // Any exception from the call or the parsing is logged, and the fallback time is
                // kept.
                Loger.WriteServerLog("[获取系统日期异常]" + ex.Message, "BLLPrint.GetServerDate");
            }
            return date;
        }
	}
}
