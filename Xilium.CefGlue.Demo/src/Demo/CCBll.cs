/*
 * Static helpers for the call list. GetCustomerInfo looks up a caller by phone through a remote
 * request, and AddCall uses that lookup to name the caller before CCHelper.EditXml writes the call
 * record. GetCalls and GetCallCount each reload the full list from CCHelper.GetSoundList, then
 * page it or count it in memory.
 */
using System;
using System.Linq;
using Xilium.CefGlue.Demo.Prints;
using Common;
using Xilium.CefGlue.Common;
using Xparts.QPYun.Contract.Data;
using System.Data;
using System.Windows.Forms;
using XFrame.Util;

namespace Xilium.CefGlue.Demo
{
    public class CCBll
    {
        /// <summary>
        /// 查询客户信息
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public static DataTable GetCustomerInfo(string phone)
        {
            // The request is scoped by the current rent and chain ids, plus the phone number being
            // looked up.
            var caller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            var packet = new RequestPacket("CustomerAction.GetCustomerAndLinkman");
            packet.SetParameter("rentId", AppUtil.CurrentRentId);
            packet.SetParameter("chainId", AppUtil.CurrentChainId);
            packet.SetParameter("phone", phone);
            var response = caller.Entrance(packet);
            // Returns null unless the state is positive and the result holds at least one row, so
            // callers only need to test for null.
            if (response.State > 0)
            {
                var dt = response.GetResultItemValue("table") as DataTable;
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt;
                }
            }

            return null;
        }

        public static void AddCall(string phone, string soundid,bool state=true)
        {
            // Both phone and soundid must be non-null because both are trimmed; a phone that is
            // blank after trimming writes nothing.
            if (!string.IsNullOrEmpty(phone.Trim()))
            {
                // The lookup runs outside the try, so its exceptions reach the caller; only the
                // name pick and EditXml failures are logged.
                var dt = CCBll.GetCustomerInfo(phone);
                try
                {
                    string cname = string.Empty;
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first matching row is used; with no match the record is saved
                        // as "Unknown".
                        cname = _c.IfNull(dt.Rows[0]["name"]).Trim();
                    }
                    else
                    {
                        cname = "Unknown";
                    }

                    CCHelper.EditXml(phone,cname,state,soundid.Trim());
                }
                catch (System.Exception ex)
                {
                    Xilium.CefGlue.Common.Loger.WriteServerLog(ex.Message, "CCBll.AddCall", ex);
                }
            }
        }

        /// <summary>
        /// 获取录音清单
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCalls(int pagesize, int index = 1)
        {
            var dt = CCHelper.GetSoundList();
            try
            {
                // Index 0 is treated as the first page.
                if (index == 0)
                {
                    index = 1;
                }

                if (dt != null && dt.Rows.Count > 0)
                {
                    DataTable tempdt = dt.Clone(); //tempdt是用于储存分页查找的数据的
                    // Example: pagesize 30 and index 2 give start 30 and end 60. With 45 rows, end
                    // is cut to 45, so rows 30 to 44 are copied (15 rows).
                    int start = (index - 1) * pagesize;
                    int end = index * pagesize;
                    // A page past the end returns an empty clone, which keeps the columns so the
                    // grid binding still finds its fields.
                    if (start >= dt.Rows.Count)
                    {
                        return tempdt;
                    }
                    if (end > dt.Rows.Count)
                    {
                        end = dt.Rows.Count;
                    }
                    for (int i = start; i <= end - 1; i++)
                    {
                        if (null != dt.Rows[i])
                        {
                            tempdt.Rows.Add(dt.Rows[i].ItemArray);
                        }
                    }
                    return tempdt;
                }
                // An empty or null list gives a table with no columns.
                return new DataTable();
            }
            catch (System.Exception ex)
            {
                Xilium.CefGlue.Common.Loger.WriteServerLog(ex.Message, "CCBll.GetCalls", ex);
            }
            // After an exception, the whole list is returned unpaged.
            return dt;
        }


        /// <summary>
        /// 获取清单总数
        /// </summary>
        /// <returns></returns>
        public static int GetCallCount()
        {
            try
            {
                // A null list throws here and is caught, so the count falls back to 0.
                int count = CCHelper.GetSoundList().Rows.Count;
                return count;
            }
            catch (System.Exception ex)
            {
                Xilium.CefGlue.Common.Loger.WriteServerLog(ex.Message, "CCBll.GetCallCount", ex);
            }
            return 0;
        }
    }
}
