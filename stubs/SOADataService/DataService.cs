// Replacement for the demo's data service (.../Hosting/SOADataGeter.svc). It listens on
// loopback only, keeps its data in one XML data file, and answers each action that the demo
// sends from that data, filtered by the request's parameters; the print-style operations change
// the stored styles and write the file back.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xparts.QPYun.Contract.Data;

namespace SOADataService
{
    public sealed class DataService : IDisposable
    {
        public const string ServicePath = "/Hosting/SOADataGeter.svc";
        private const string SystemRent = "-1";
        private readonly string _file;
        private readonly DataSet _data = new DataSet("soa");
        private readonly HttpListener _listener = new HttpListener();

        public DataService(string dataFile)
        {
            _file = dataFile;
            _data.ReadXml(dataFile);
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 10002;
            var file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "soa-data.xml");
            using (var service = new DataService(file))
            {
                service.Start(port);
                Console.WriteLine("data service on http://127.0.0.1:" + port + ServicePath + ", data in " + file);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/Hosting/");
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Reply(context));
                }
            }) { IsBackground = true }.Start();
        }

        private void Reply(HttpListenerContext context)
        {
            ResponsePacket response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                lock (_data) response = Answer(RequestPacket.FromXml(body));
            }
            catch (Exception ex)
            {
                response = new ResponsePacket { State = -1, Message = ex.Message };
            }
            var bytes = Encoding.UTF8.GetBytes(response.ToXml());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public ResponsePacket Answer(RequestPacket request)
        {
            var ok = new ResponsePacket { State = 1, Message = "成功" };
            Func<string, string> p = request.GetParameter;
            switch (request.Action)
            {
                case "PrintAction.GetPrintStyleList":
                    ok.SetResultItem("table", StyleList(Styles(p("rentid")).Where(r => Is(r, "flagid", p("TypeID")))));
                    return ok;
                case "PrintAction.GetPrintStyle":
                    ok.SetResultItem("report_style", StyleTable(Styles(p("rentid")).Where(r => Is(r, "flagid", p("bill_type")))));
                    return ok;
                case "PrintAction.GetPrintStyleDetail":
                    ok.SetResultItem("report_style", StyleTable(Styles(p("rentid")).Where(r => Is(r, "reportid", p("rdlc_id")))));
                    return ok;
                case "PrintAction.GetPrintInfo":
                case "PrintAction.GetReportPrintInfo":
                    return PrintInfo(request);
                case "PrintAction.PrintStyleOperation":
                    return StyleOperation(request);
                case "AccountAction.GetPlatformDate":
                    ok.SetResultItem("date", (p("utc") == "1" ? DateTime.UtcNow : DateTime.Now).ToString("yyyyMMddHHmmss"));
                    return ok;
                case "QPYunAdminAction.GetPrintVersion":
                    var platform = Rows("platform").First();
                    ok.SetResultItem("version", platform["version"]);
                    ok.SetResultItem("url", platform["url"]);
                    return ok;
                case "GetBarCodeMaster":
                case "GetBarCodeDetail":
                    var barcodes = Table(request.Action == "GetBarCodeMaster" ? "barcode_master" : "barcode_detail");
                    var matching = barcodes.Select(p("strwhere")).Where(r => Is(r, "typeid", p("typeid")));
                    ok.SetResultItem("table", Copy(barcodes, matching));
                    return ok;
                case "BindsChainInFo":
                    ok.SetResultItem("table", Copy(Table("chains"), Rows("chains").Where(r => Is(r, "usercode", p("usercode")))));
                    return ok;
                case "GetLoginCheck":
                    var users = Rows("users").Where(r => Is(r, "username", p("username")) && (string)r["userpasscode"] == p("userpasscode"));
                    var found = Copy(Table("users"), users);
                    found.Columns.Remove("userpasscode");
                    ok.SetResultItem("table", found);
                    return ok;
                case "ProductsAction.SearchProductsForPrint":
                    var column = p("filed");
                    var products = Rows("products").Where(r => r.Table.Columns.Contains(column) && ((string)r[column]).Contains(p("keyword")));
                    if (request.Pager != null) products = products.Skip((request.Pager.PageIndex - 1) * request.Pager.PageSize).Take(request.Pager.PageSize);
                    ok.SetResultItem("table", Copy(Table("products"), products));
                    return ok;
                case "GetRoute":
                    ok.SetResultItem("RouteTable", Copy(Table("routes"), Rows("routes").Where(r => Is(r, "chainid", p("chainid")))));
                    return ok;
                case "GetAllStore":
                    ok.SetResultItem("StoreTable", Copy(Table("stores"), Rows("stores").Where(r => Is(r, "chainid", p("chainid")))));
                    return ok;
                case "GetReturnInfo":
                    var returns = Rows("returns").Where(r => Is(r, "chainid", p("chainid")) && Is(r, "customerid", p("customerid"))
                        && Is(r, "routeid", p("routeid")) && Is(r, "docno", p("docno")) && Is(r, "store", p("store"))
                        && (p("begindate") == "" || string.CompareOrdinal((string)r["docdate"], p("begindate")) >= 0)
                        && (p("enddate") == "" || string.CompareOrdinal((string)r["docdate"], p("enddate")) <= 0));
                    ok.SetResultItem("ReturnInfo", Copy(Table("returns"), returns));
                    return ok;
                case "CustomerAction.GetCustomerAndLinkman":
                    var customers = Rows("customers").Where(r => Is(r, "rentid", p("rentId")) && (string)r["phone"] == p("phone"));
                    ok.SetResultItem("table", Copy(Table("customers"), customers));
                    return ok;
                default:
                    return new ResponsePacket { State = 0, Message = "未知的操作: " + request.Action };
            }
        }

        // The styles a tenant sees: the system's and its own.
        private IEnumerable<DataRow> Styles(string rentId)
        {
            return Rows("print_styles").Where(r => (string)r["rentid"] == SystemRent || Is(r, "rentid", rentId));
        }

        private ResponsePacket PrintInfo(RequestPacket request)
        {
            var styleId = request.Action == "PrintAction.GetPrintInfo" ? request.GetParameter("rdlc_id") : request.GetParameter("reportid");
            var flagId = request.GetParameter("flag_id");
            var style = Styles(request.GetParameter("rentid")).Where(r => (string)r["flagid"] == flagId)
                .OrderByDescending(r => (string)r["reportid"] == styleId).ThenByDescending(r => (string)r["isdefault"] == "1").FirstOrDefault();
            if (style == null) return new ResponsePacket { State = 0, Message = "没有找到该单据类型的打印样式" };
            var docId = request.GetParameter("doc_id");
            var bills = Rows("bills").Where(r => (string)r["flagid"] == flagId && (docId == "0" || docId == "" || Is(r, "docid", docId))).ToList();
            if (bills.Count == 0) return new ResponsePacket { State = 0, Message = "没有找到要打印的单据" };
            var data = new DataSet("main_data");
            data.Tables.Add(Copy(Table("bills"), bills));
            var ids = bills.Select(r => (string)r["docid"]).ToList();
            data.Tables.Add(Copy(Table("bill_lines"), Rows("bill_lines").Where(r => (string)r["flagid"] == flagId && ids.Contains((string)r["docid"]))));
            var response = new ResponsePacket { State = 1, Message = "成功" };
            response.SetResultItem("report_style", StyleTable(new[] { style }));
            response.SetResultItem("main_data", data);
            return response;
        }

        private ResponsePacket StyleOperation(RequestPacket request)
        {
            Func<string, string> p = request.GetParameter;
            var operation = p("operation").Trim().ToLowerInvariant();
            var styles = Table("print_styles");
            DataRow style = null;
            if (operation != "add")
            {
                style = Styles(p("rentid")).FirstOrDefault(r => (string)r["reportid"] == p("rdlcid"));
                if (style == null) return new ResponsePacket { State = 0, Message = "样式不存在" };
                if ((string)style["rentid"] == SystemRent && operation != "copyadd") return new ResponsePacket { State = 0, Message = "系统样式不允许修改或删除" };
            }
            switch (operation)
            {
                case "add":
                case "copyadd":
                    var added = styles.NewRow();
                    added["reportid"] = (Rows("print_styles").Select(r => int.Parse((string)r["reportid"])).DefaultIfEmpty(0).Max() + 1).ToString();
                    added["flagid"] = operation == "add" ? p("flagid") : style["flagid"];
                    added["reportname"] = operation == "add" ? p("reportname") : p("reportname") + "(复制)";
                    added["reports"] = operation == "add" ? p("filedata") : style["reports"];
                    added["printername"] = operation == "add" ? "" : style["printername"];
                    added["remarks"] = "";
                    added["isdefault"] = "0";
                    added["rentid"] = p("rentid");
                    styles.Rows.Add(added);
                    if (operation == "copyadd" && p("setdefault") == "1") SetDefault(added);
                    break;
                case "delete":
                    styles.Rows.Remove(style);
                    break;
                case "edit":
                    style["reports"] = p("filedata");
                    style["reportname"] = p("reportname");
                    break;
                case "rename":
                    style["reportname"] = p("reportname");
                    style["printername"] = p("printername");
                    break;
                case "setdefault":
                    SetDefault(style);
                    break;
                default:
                    return new ResponsePacket { State = 0, Message = "未知的样式操作: " + operation };
            }
            _data.WriteXml(_file);
            return new ResponsePacket { State = 1, Message = "操作成功" };
        }

        private void SetDefault(DataRow style)
        {
            foreach (var other in Rows("print_styles").Where(r => r["flagid"].Equals(style["flagid"]) && r["rentid"].Equals(style["rentid"]))) other["isdefault"] = "0";
            style["isdefault"] = "1";
        }

        private static DataTable StyleList(IEnumerable<DataRow> styles)
        {
            var list = new DataTable("table");
            foreach (var name in new[] { "reportid", "reportname", "isdefalutname", "rentid", "remarks", "printername" }) list.Columns.Add(name);
            // A tenant's own default style takes the place of the system's default.
            var ownDefaults = styles.Where(r => (string)r["rentid"] != SystemRent && (string)r["isdefault"] == "1").Select(r => (string)r["flagid"]).ToList();
            foreach (var r in styles)
            {
                var isDefault = (string)r["isdefault"] == "1" && ((string)r["rentid"] != SystemRent || !ownDefaults.Contains((string)r["flagid"]));
                list.Rows.Add(r["reportid"], r["reportname"], isDefault ? "是" : "否", r["rentid"], r["remarks"], r["printername"]);
            }
            return list;
        }

        // The styles with their templates as bytes, as a print screen loads them.
        private static DataTable StyleTable(IEnumerable<DataRow> styles)
        {
            var table = new DataTable("report_style");
            table.Columns.Add("reportid", typeof(int));
            table.Columns.Add("reportname");
            table.Columns.Add("printername");
            table.Columns.Add("isdefault", typeof(int));
            table.Columns.Add("reports", typeof(byte[]));
            foreach (var r in styles) table.Rows.Add(int.Parse((string)r["reportid"]), r["reportname"], r["printername"], int.Parse((string)r["isdefault"]), Encoding.UTF8.GetBytes((string)r["reports"]));
            return table;
        }

        // A parameter left empty does not filter.
        private static bool Is(DataRow row, string column, string value)
        {
            return value == "" || string.Equals(Convert.ToString(row[column], CultureInfo.InvariantCulture), value, StringComparison.OrdinalIgnoreCase);
        }

        private DataTable Table(string name) { return _data.Tables[name]; }

        private IEnumerable<DataRow> Rows(string name) { return Table(name).Rows.Cast<DataRow>(); }

        private static DataTable Copy(DataTable schema, IEnumerable<DataRow> rows)
        {
            var copy = schema.Clone();
            foreach (var row in rows) copy.ImportRow(row);
            return copy;
        }

        public void Dispose() { _listener.Close(); }
    }
}
