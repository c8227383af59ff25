/*
 * Client-side access to remote ERP and print services, plus an update check and DES helpers. Most
 * methods build a QPYunERPServerCaller from AppUtil.CurrentRentId and a service URL: BarCodeSoaUrl
 * for barcode, login, lookup and return data, and PrintSoaUrl for print styles. Each fills a
 * RequestPacket with an action name and parameters, calls Entrance, and either extracts a named
 * DataTable result or returns the whole response. Because BarCodeSoaUrl and the local token are
 * populated by CheckUserByToken, that method has to run before any barcode-side call. Failed
 * print-style calls are logged but still returned to the caller.
 */
using Common;
using System;
using System.Collections;
using System.Configuration;
using System.Windows.Forms;
using XFrame.Util;
using Xilium.CefGlue.Common;
using Xparts.QPYun.Contract.Data;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Data;

namespace Xilium.CefGlue.Demo.Prints
{
    public class BLLBarCode
    {
        public DataTable GetBarCodeMasterInFo(string TypeID,string StrWhere)
        {
            // The `as DataTable` cast yields null when the result item is missing or is not a
            // table, so callers receive null rather than an exception on an empty or failed
            // response.
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("GetBarCodeMaster");
            request.SetParameter("typeid", TypeID);
            request.SetParameter("strwhere", StrWhere);
            ResponsePacket response = erpCaller.Entrance(request);
            return response.GetResultItemValue("table") as DataTable;
        }

        public DataTable GetBarCodeDetailInFo(string TypeID, string StrWhere)
        {
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("GetBarCodeDetail");
            request.SetParameter("typeid", TypeID);
            request.SetParameter("strwhere", StrWhere);
            ResponsePacket response = erpCaller.Entrance(request);
            return response.GetResultItemValue("table") as DataTable;
        }

        /// <summary>
        /// Looks up chain bindings for a user code, using the same BarCodeSoaUrl caller pattern.
        /// </summary>
        public DataTable GetBindsChainInFo(string userCode)
        {
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("BindsChainInFo");
            request.SetParameter("usercode", userCode);
            ResponsePacket response = erpCaller.Entrance(request);
            return response.GetResultItemValue("table") as DataTable;
        }
        /// <summary>
        /// 验证登录
        /// </summary>
        public DataTable CheckUser(string userName, string userPassWord)
        {
            // The password is sent in whatever form the caller passes; no encoding is applied
            // here.
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("GetLoginCheck");
            request.SetParameter("username", userName);
            request.SetParameter("userpasscode", userPassWord);
            ResponsePacket response = erpCaller.Entrance(request);
            return response.GetResultItemValue("table") as DataTable;
        }

        # region 通过箱唛打印设计获取数据

        /// <summary>
        /// 基础资料打印样式
        /// </summary>
        public DataTable GetReportStyle(string billType)
        {
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.PrintSoaUrl);
            RequestPacket request = new RequestPacket("PrintAction.GetPrintStyle");
            request.SetParameter("bill_type", billType);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            ResponsePacket response = erpCaller.Entrance(request);
            // A State below 1 is logged with the request and response text, but execution
            // continues, so the returned table may be null.
            if (response.State < 1)
            {
                Loger.WriteServerLog("[获取打印样式失败]参数:" + request + ",返回结果:" + response, "BLLBarCode.GetReportStyle");
            }

            return response.GetResultItemValue("report_style") as DataTable;
        }

        # endregion

        /// <summary>
        /// 验证Token   
        /// </summary>
        public int CheckUserByToken(string tk = "")
        {
            try
            {
                // Captured before any setting changes; in web mode this copies the cookie token
                // into LocalToken, and in local mode it re-stores the existing LocalToken.
                string Token = AppUtil.Token;
                string url = (_c.IfNull(ConfigurationManager.AppSettings["print_soa.url"]));
                string erpurl = (_c.IfNull(ConfigurationManager.AppSettings["erp.url"]));
                string printurl =  (_c.ToString(ConfigurationManager.AppSettings["print.url"]));
                // Nothing is changed unless "print_soa.url" is configured, yet the method still
                // returns 1 in that case.
                if (_v.IsNotEmpty(url))
                {
                    AppUtil.BarCodeSoaUrl = url;
                    AppUtil.LocalToken = Token;
                    if (!string.IsNullOrEmpty(printurl))
                    {
                    }
                    //优先读配置的url
                    if (!string.IsNullOrEmpty(erpurl))
                    {
                        // A configured "erp.url" wins; otherwise the built-in ERP address is used.
                        AppUtil.TelphoneUrl = erpurl;
                    }
                    else
                    {
                        AppUtil.TelphoneUrl = "https://erp.cloudvendor.example";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown to the user, logged and reported as 0; a return of 1
                // means only that no exception occurred.
                MessageBox.Show("error:" + ex.Message);
                Loger.WriteServerLog("[验证登陆异常]" + ex.Message, "BLLBarCode.CheckUserByToken");
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// 更新验证
        /// </summary>
        public string[] checkUpdate(string LoadFile)
        {
            try
            {
                string[] arr = new string[3];
                //读取配置文件
                string file = LoadFile.Trim() + "\\config\\update.xml";
                if (LoadFile.EndsWith("\\"))
                {
                    file = LoadFile.Trim() + "config\\update.xml";
                }
                string cuuVer = string.Empty;
                string nextVer = string.Empty;
                string description = string.Empty;
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(file);
                XmlNode root = xmlDoc.SelectSingleNode("Update");
                // If several "Verson" children exist the last one wins; if none exist, cuuVer
                // stays empty and any non-empty server version counts as new.
                foreach (XmlNode auu in root)
                {
                    if (auu.Name == "Verson")
                    {
                        cuuVer = auu.InnerText.Trim();
                    }
                }
                DataCenterServerCaller dataCenter = new DataCenterServerCaller();
                // Version data comes from the data-center service on shard 1, not from the
                // tenant's ERP URL.
                var rq = new RequestPacket("QPYunAdminAction.GetPrintVersion") { ShardId = 1 };
                var resp = dataCenter.Entrance(rq);

                if (resp.State == 1)
                {
                    nextVer = _c.IfNull(resp.GetResultItemValue("version"));
                    description = _c.IfNull(resp.GetResultItemValue("url"));
                }
                else
                {
                    // This message, like any other failure here, is replaced by the generic
                    // network error in the outer catch.
                    throw new Exception(resp.Message);
                }
                // This is a trimmed, case-insensitive equality test, not an ordering: server
                // "1.0.1" against local "1.0.2" still yields "Y".
                if (nextVer.Trim().Equals(cuuVer.Trim(), StringComparison.CurrentCultureIgnoreCase))
                {
                    arr[0] = "N";
                }
                else
                {
                    arr[0] = "Y";
                }
                // arr[1] holds the server version and arr[2] the server's "url" result item.
                arr[1] = nextVer;
                arr[2] = description;
                return arr;
            }
            catch (Exception)
            {
                throw new Exception("更新出现错误，请确认网络连接无误后重试！");
            }
        }    

        /// <summary>
        /// 关联文本框数据
        /// </summary>
        /// <param name="tag">tag表示查询字段</param>
        /// <param name="keyword">keyword表示关键词</param>
        /// <returns></returns>
        public static ArrayList BindTextList(string tag, string keyword)
        {
            // One request object, first page of 20, is reused. Each tag branch sets the action and
            // the field to search. Tags compare case-insensitively, so at most one branch runs,
            // and an unknown tag returns an empty list without calling the service.
            ArrayList arrayList = new ArrayList();
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("");
            request.Pager = new Pager() { PageIndex = 1, PageSize =20 };
            request.Version = 3;
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            ResponsePacket response;
            DataTable dt;
            // For example, tag "code" sends filed="code" and collects the "code" column; each
            // branch reads the column matching its field name.
            if (tag.Equals("PRODNAME", StringComparison.CurrentCultureIgnoreCase))
            {
                request.Action = "ProductsAction.SearchProductsForPrint";
                request.SetParameter("filed", "name");
                request.SetParameter("keyword", keyword.Trim());
                response = erpCaller.Entrance(request);
                if (response.State > 0)
                {
                    dt = response.GetResultItemValue("table") as DataTable;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Blank values are skipped and the others are trimmed; duplicates are kept
                        // in service order.
                        if (!String.IsNullOrEmpty(_c.IfNull(dr["name"]))) arrayList.Add(_c.IfNull(dr["name"]).Trim());
                    }
                }
            }
            if (tag.Equals("CODE", StringComparison.CurrentCultureIgnoreCase))
            {
                request.Action = "ProductsAction.SearchProductsForPrint";
                request.SetParameter("filed", "code");
                request.SetParameter("keyword", keyword.Trim());
                response = erpCaller.Entrance(request);
                if (response.State > 0)
                {
                    dt = response.GetResultItemValue("table") as DataTable;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!String.IsNullOrEmpty(_c.IfNull(dr["code"]))) arrayList.Add(_c.IfNull(dr["code"]).Trim());
                    }
                }
            }
            if (tag.Equals("SUPPLYNAME", StringComparison.CurrentCultureIgnoreCase))
            {
                request.Action = "ProductsAction.SearchProductsForPrint";
                request.SetParameter("filed", "supplyname");
                request.SetParameter("keyword", keyword.Trim());
                response = erpCaller.Entrance(request);
                if (response.State > 0)
                {
                    dt = response.GetResultItemValue("table") as DataTable;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!String.IsNullOrEmpty(_c.IfNull(dr["SUPPLYNAME"]))) arrayList.Add(_c.IfNull(dr["SUPPLYNAME"]).Trim());
                    }
                }
            }
            if (tag.Equals("ADRESS", StringComparison.CurrentCultureIgnoreCase))
            {
                request.Action = "ProductsAction.SearchProductsForPrint";
                request.SetParameter("filed", "addressname");
                request.SetParameter("keyword", keyword.Trim());
                response = erpCaller.Entrance(request);
                if (response.State > 0)
                {
                    dt = response.GetResultItemValue("table") as DataTable;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!String.IsNullOrEmpty(_c.IfNull(dr["addressname"]))) arrayList.Add(_c.IfNull(dr["addressname"]).Trim());
                    }
                }
            }
            if (tag.Equals("DRAWINGNO", StringComparison.CurrentCultureIgnoreCase))
            {
                request.Action = "ProductsAction.SearchProductsForPrint";
                request.SetParameter("filed", "drawingno");
                request.SetParameter("keyword", keyword.Trim());
                response = erpCaller.Entrance(request);
                if (response.State > 0)
                {
                    dt = response.GetResultItemValue("table") as DataTable;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!String.IsNullOrEmpty(_c.IfNull(dr["drawingno"]))) arrayList.Add(_c.IfNull(dr["drawingno"]).Trim());
                    }
                }
            }
            if (tag.Equals("FITCARNAME", StringComparison.CurrentCultureIgnoreCase))
            {
                request.Action = "ProductsAction.SearchProductsForPrint";
                request.SetParameter("filed", "fitcarname");
                request.SetParameter("keyword", keyword.Trim());
                response = erpCaller.Entrance(request);
                if (response.State > 0)
                {
                    dt = response.GetResultItemValue("table") as DataTable;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!String.IsNullOrEmpty(_c.IfNull(dr["fitcarname"]))) arrayList.Add(_c.IfNull(dr["fitcarname"]).Trim());
                    }
                }
            }
            return arrayList;
        }
            /// <summary>
            /// DES加密字符串
            /// </summary>
            /// <param name="srcText">待加密的字符串</param>
            /// <returns>源字符串为Null或服加密失败则返回源串,加密成功返加密后的Base64编码字符串</returns>
            public static string DesEncrypt(string srcText)
        {
            // Uses the built-in key, so the output can only be decrypted with that key and the
            // fixed IV below.
            return DesEncrypt(srcText, "YOUR_DES_KEY");
        }

        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="srcText">待加密的字符串</param>
        /// <param name="encryptKey">加密的密钥，要求为8位 </param>
        /// <returns>密钥不足8位或加密失败则返回空串,加密成功返加密后的Base64编码字符串</returns>
        public static string DesEncrypt(string srcText, string encryptKey)
        {
            // A key shorter than 8 characters returns an empty string; longer keys are cut to
            // their first 8 characters.
            if (encryptKey.Length < 8)
                return "";

            byte[] bKey = null;
            // With a fixed IV, the same text and key always produce the same ciphertext.
            byte[] bIV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };

            string result;
            try
            {
                // If the 8 characters encode to more than 8 UTF-8 bytes, DES rejects the key, and
                // the catch returns an empty string.
                bKey = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // A null srcText makes GetBytes throw, and the catch returns an empty string.
                byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(srcText);
                //建立加密对象的密钥和偏移量，此值重要，不能修改
                MemoryStream ms = new MemoryStream();
                // 把内存流对象包装成加密流对象
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(bKey, bIV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);   //Write the byte array into the crypto stream
                // FlushFinalBlock adds the final padded block, so a 5-byte input gives 8 bytes (12
                // Base64 characters) and an 8-byte input gives 16 bytes (24 characters).
                cs.FlushFinalBlock();   //Flush the data from the stream into the memory stream
                result = Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                result = "";
            }

            return result;
        }
        #region 退货
        /// <summary>
        /// 获取所有路线
        /// </summary>
        /// <returns></returns>
        public DataTable GetRoute()
        {
            // Route and store lists are filtered by the current chain and tenant, and each is read
            // from its own named result item.
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("GetRoute");
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            ResponsePacket response = erpCaller.Entrance(request);
            return response.GetResultItemValue("RouteTable") as DataTable;
        }
        /// <summary>
        ///获取所有门店
        /// </summary>
        /// <returns></returns>
        public DataTable GetStore()
        {
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("GetAllStore");
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            ResponsePacket response = erpCaller.Entrance(request);
            return response.GetResultItemValue("StoreTable") as DataTable;
        }

        /// <summary>
        ///获取退货或者调出单
        /// </summary>
        /// <returns></returns>
        public DataTable GetReturnInfo(string begin, string end, string customer, string docno, string routeid, string store)
        {
            // All filters are passed through as given; any empty-value handling is left to the
            // service.
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.BarCodeSoaUrl);
            RequestPacket request = new RequestPacket("GetReturnInfo");
            request.SetParameter("customerid", customer);
            request.SetParameter("begindate", begin);
            request.SetParameter("enddate", end);
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("routeid", routeid);
            request.SetParameter("docno", docno);
            request.SetParameter("store", store);
            ResponsePacket response = erpCaller.Entrance(request);
            return response.GetResultItemValue("ReturnInfo") as DataTable;
        }
        #endregion
        #region 打印样式列表

        /// <summary>
        /// 获取打印样式列表
        /// </summary>
        /// <returns></returns>
        public ResponsePacket GetPrintStyles(string TypeID,string flag="3")
        {
            // The whole response is returned so the caller can check State and read result items;
            // flag defaults to "3".
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.PrintSoaUrl);
            RequestPacket request = new RequestPacket("");
            request.Action = "PrintAction.GetPrintStyleList";
            request.Version = 3;
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("TypeID", TypeID);
            request.SetParameter("flag", flag);
            ResponsePacket response = erpCaller.Entrance(request);
            if (response.State<1)
            {
                Loger.WriteServerLog("[获取样式列表失败]参数:" + request + ",返回结果:" + response, "BLLBarCode.GetPrintStyles");
            }
            return response;
        }

        #endregion
        #region 打印样式操作

        /// <summary>
        /// 保存打印样式
        /// </summary>
        /// <param name="action">add/delete/edit/rename/setdefault/copyadd</param>
        /// <returns></returns>
        public ResponsePacket PrintStyleOperation(string action,string typeid,string printerNamer, string rdlcid, string reportname, string rguid, byte[] filedata = null, int isdefault = 0, string isview="")
        {
            QPYunERPServerCaller erpCaller = new QPYunERPServerCaller(_c.ToInt(AppUtil.CurrentRentId), AppUtil.PrintSoaUrl);
            RequestPacket request = new RequestPacket("");
            request.Action = "PrintAction.PrintStyleOperation";
            request.Version = 3;
            request.SetParameter("operation", action);
            request.SetParameter("rentid", AppUtil.CurrentRentId);
            request.SetParameter("chainid", AppUtil.CurrentChainId);
            request.SetParameter("userid", AppUtil.CurrentUserCode);
            request.SetParameter("isview", isview);
            // Action names are trimmed and case-insensitive. "add" is tested in its own if, and
            // the else-if chain below matches none of its other names. An unrecognised action
            // sends only the common parameters. For "add" and "edit", a null filedata makes
            // GetString throw before any request is sent.
            if ("add".Equals(action.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                request.SetParameter("flagid",typeid);
                // Single quotes are stripped from names, so "Bob's label" is stored as "Bobs
                // label".
                request.SetParameter("reportname", reportname.Trim().Replace("'",""));
                request.SetParameter("filedata",System.Text.Encoding.UTF8.GetString(filedata));
                request.SetParameter("rguid", rguid.Trim());
            }
            if ("delete".Equals(action.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                request.SetParameter("rdlcid", rdlcid);
            }
            else if ("edit".Equals(action.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                request.SetParameter("rdlcid", rdlcid);
                request.SetParameter("flagid", typeid);
                request.SetParameter("filedata", System.Text.Encoding.UTF8.GetString(filedata));
                request.SetParameter("reportname", reportname.Trim().Replace("'", ""));
            }
            else if ("rename".Equals(action.Trim(), StringComparison.CurrentCultureIgnoreCase)|| "setdefault".Equals(action.Trim(), StringComparison.CurrentCultureIgnoreCase)||"copyadd".Equals(action.Trim(), StringComparison.CurrentCultureIgnoreCase))
            {
                request.SetParameter("rdlcid", rdlcid);
                request.SetParameter("flagid", typeid);
                request.SetParameter("reportname", reportname.Trim().Replace("'", ""));
                request.SetParameter("printername", printerNamer);
                // "setdefault" always sends "1"; "rename" and "copyadd" forward isdefault as text,
                // for example 0 becomes "0".
                if ("setdefault".Equals(action.Trim(), StringComparison.CurrentCultureIgnoreCase))
                {
                    request.SetParameter("setdefault", "1");
                }
                else
                {
                    request.SetParameter("setdefault", isdefault.ToString());
                }
                
                
            }
            ResponsePacket response = erpCaller.Entrance(request);
            // Failures are logged but the response is still returned, so callers must check State
            // themselves.
            if (response.State < 1)
            {
                Loger.WriteServerLog("[保存样式失败]参数:" + request + ",返回结果:" + response, "BLLBarCode.PrintStyleOperation");
            }
            return response;
        }
        #endregion

    }

}
