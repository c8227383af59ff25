// Replacement for the outside library Xparts.QPYun.Contract.Data: the request and response
// packets that the demo sends to its data service, and their wire form (a DataSet as XML with
// its schema, so that tables keep their column types).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xparts.QPYun.Contract.Data
{
    /// <summary>
    /// Requests and responses are turned into a DataSet and then into XML with its schema through
    /// Wire, and FromXml builds them back from that XML. A request becomes one "packet" row plus
    /// name/value rows, and its Pager survives only when PageSize is above 0. In a response, each
    /// DataTable item becomes its own table named "table.&lt;name&gt;", and each table of a DataSet
    /// item becomes "set.&lt;name&gt;.&lt;index&gt;". On reading, these tables get their old names
    /// back, and set tables are renamed Table, Table1 and so on. Any other item travels as text and
    /// comes back as a string. Names match without regard to case.
    /// </summary>
    public class Pager
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }

    public class RequestPacket
    {
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public RequestPacket(string action) { Action = action; }

        public string Action { get; set; }
        public int ShardId { get; set; }
        public int Version { get; set; }
        public Pager Pager { get; set; }

        public void SetParameter(string name, object value)
        {
            _parameters[name] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The parameter's value, "" where it was not set.</summary>
        public string GetParameter(string name)
        {
            string value;
            return _parameters.TryGetValue(name, out value) && value != null ? value : "";
        }

        public override string ToString()
        {
            return Action + "(" + string.Join(", ", _parameters.Select(p => p.Key + "=" + p.Value)) + ")";
        }

        public string ToXml()
        {
            var set = new DataSet("request");
            var packet = set.Tables.Add("packet");
            packet.Columns.Add("action");
            packet.Columns.Add("shardid", typeof(int));
            packet.Columns.Add("version", typeof(int));
            packet.Columns.Add("pageindex", typeof(int));
            packet.Columns.Add("pagesize", typeof(int));
            packet.Rows.Add(Action, ShardId, Version, Pager == null ? 0 : Pager.PageIndex, Pager == null ? 0 : Pager.PageSize);
            var parameters = set.Tables.Add("parameters");
            parameters.Columns.Add("name");
            parameters.Columns.Add("value");
            foreach (var p in _parameters) parameters.Rows.Add(p.Key, p.Value);
            return Wire.Write(set);
        }

        public static RequestPacket FromXml(string xml)
        {
            var set = Wire.Read(xml);
            var row = set.Tables["packet"].Rows[0];
            var request = new RequestPacket((string)row["action"]) { ShardId = (int)row["shardid"], Version = (int)row["version"] };
            if ((int)row["pagesize"] > 0) request.Pager = new Pager { PageIndex = (int)row["pageindex"], PageSize = (int)row["pagesize"] };
            foreach (DataRow p in set.Tables["parameters"].Rows) request.SetParameter((string)p["name"], p["value"] as string);
            return request;
        }
    }

    public class ResponsePacket
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public int State { get; set; }
        public string Message { get; set; }

        public void SetResultItem(string name, object value) { _items[name] = value; }

        /// <summary>The item: a DataTable, a DataSet or a text; null where the answer has none.</summary>
        public object GetResultItemValue(string name)
        {
            object value;
            return _items.TryGetValue(name, out value) ? value : null;
        }

        public string GetStringItemValue(string name)
        {
            return Convert.ToString(GetResultItemValue(name), CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return "State=" + State + ", Message=" + Message + ", Items=" + string.Join(",", _items.Keys);
        }

        public string ToXml()
        {
            var set = new DataSet("response");
            var packet = set.Tables.Add("packet");
            packet.Columns.Add("state", typeof(int));
            packet.Columns.Add("message");
            packet.Rows.Add(State, Message);
            var items = set.Tables.Add("items");
            items.Columns.Add("name");
            items.Columns.Add("value");
            foreach (var item in _items)
            {
                var table = item.Value as DataTable;
                var tables = item.Value as DataSet;
                if (table != null) Add(set, table, "table." + item.Key);
                else if (tables != null) for (int i = 0; i < tables.Tables.Count; i++) Add(set, tables.Tables[i], "set." + item.Key + "." + i);
                else items.Rows.Add(item.Key, Convert.ToString(item.Value, CultureInfo.InvariantCulture));
            }
            return Wire.Write(set);
        }

        public static ResponsePacket FromXml(string xml)
        {
            var set = Wire.Read(xml);
            var row = set.Tables["packet"].Rows[0];
            var response = new ResponsePacket { State = (int)row["state"], Message = row["message"] as string ?? "" };
            foreach (DataRow item in set.Tables["items"].Rows) response.SetResultItem((string)item["name"], item["value"] as string);
            foreach (DataTable table in set.Tables.Cast<DataTable>().ToList())
            {
                if (table.TableName.StartsWith("table."))
                {
                    response.SetResultItem(table.TableName.Substring(6), Take(set, table, table.TableName.Substring(6)));
                }
                else if (table.TableName.StartsWith("set."))
                {
                    var name = table.TableName.Substring(4, table.TableName.LastIndexOf('.') - 4);
                    var tables = response.GetResultItemValue(name) as DataSet ?? new DataSet(name);
                    tables.Tables.Add(Take(set, table, "Table" + (tables.Tables.Count == 0 ? "" : tables.Tables.Count.ToString())));
                    response.SetResultItem(name, tables);
                }
            }
            return response;
        }

        private static void Add(DataSet set, DataTable table, string name)
        {
            var copy = table.Copy();
            copy.TableName = name;
            set.Tables.Add(copy);
        }

        private static DataTable Take(DataSet set, DataTable table, string name)
        {
            set.Tables.Remove(table);
            table.TableName = name;
            return table;
        }
    }

    internal static class Wire
    {
        public static string Write(DataSet set)
        {
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                set.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }

        public static DataSet Read(string xml)
        {
            var set = new DataSet();
            set.ReadXml(new StringReader(xml), XmlReadMode.ReadSchema);
            return set;
        }
    }
}
