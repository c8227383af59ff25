// Plain stand-in for the report engine and viewer (Stimulsoft.Report): no designer and no
// layout engine. A report keeps the data registered with it and the template loaded into it,
// and Render fills the template into plain text pages: one page for each row of the first
// registered table; "{Name.column}" takes the value from the page's row of that table (or the
// first row of another one); a line that starts with "[Name]" repeats for each row of Name
// that agrees with the page's row on the columns they share, with "{column}" from that row.
// Print asks the user in a dialog whose answer becomes PrintDialogResult; no printer is driven.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Stimulsoft.Report
{
    public class StiPrinterSettings
    {
        public string PrinterName { get; set; }
        public DialogResult PrintDialogResult { get; set; }
    }

    public class StiReport
    {
        private static readonly Regex Field = new Regex(@"\{(?:(?<table>\w+)\.)?(?<column>\w+)\}");
        private readonly Dictionary<string, DataTable> _data = new Dictionary<string, DataTable>();
        private string _template = "";

        public StiReport() { PrinterSettings = new StiPrinterSettings(); }

        public StiPrinterSettings PrinterSettings { get; private set; }

        /// <summary>The rendered report; null until Render.</summary>
        public StiReport CompiledReport { get; private set; }

        public List<string> RenderedPages { get; private set; }

        public void RegData(string name, DataTable table) { _data[name] = table; }

        public void Load(byte[] template) { _template = Encoding.UTF8.GetString(template); }

        public void Render(bool showProgress)
        {
            RenderedPages = new List<string>();
            var first = _data.Values.FirstOrDefault();
            foreach (DataRow page in first == null ? new DataRow[0] : first.Rows.Cast<DataRow>().ToArray())
            {
                var text = new StringBuilder();
                foreach (var line in _template.Split('\n'))
                {
                    var repeat = Regex.Match(line, @"^\[(\w+)\]");
                    if (!repeat.Success)
                    {
                        text.AppendLine(Fill(line, page, null));
                        continue;
                    }
                    DataTable lines;
                    if (!_data.TryGetValue(repeat.Groups[1].Value, out lines)) continue;
                    var shared = lines.Columns.Cast<DataColumn>().Where(c => page.Table.Columns.Contains(c.ColumnName)).ToList();
                    foreach (DataRow row in lines.Rows)
                    {
                        if (shared.All(c => Equals(row[c].ToString(), page[c.ColumnName].ToString()))) text.AppendLine(Fill(line.Substring(repeat.Length), page, row));
                    }
                }
                RenderedPages.Add(text.ToString().TrimEnd());
            }
            CompiledReport = this;
        }

        public void Print()
        {
            var pages = RenderedPages == null ? 0 : RenderedPages.Count;
            PrinterSettings.PrintDialogResult = MessageBox.Show("打印 " + pages + " 页到 " + (string.IsNullOrEmpty(PrinterSettings.PrinterName) ? "默认打印机" : PrinterSettings.PrinterName) + "?", "打印", MessageBoxButtons.OKCancel);
        }

        private string Fill(string line, DataRow page, DataRow row)
        {
            return Field.Replace(line.TrimEnd('\r'), m =>
            {
                var column = m.Groups["column"].Value;
                DataTable table;
                DataRow source = !m.Groups["table"].Success ? row
                    : !_data.TryGetValue(m.Groups["table"].Value, out table) ? null
                    : table == page.Table ? page : table.Rows.Cast<DataRow>().FirstOrDefault();
                return source != null && source.Table.Columns.Contains(column) ? source[column].ToString() : "";
            });
        }
    }
}
