/*
 * Exercises the print screens against a DemoService. StyleList lists, renames, makes default,
 * copies, deletes and prints report styles. StyleEdit adds and edits a template, and
 * PrintBillReport prints, stays open or closes itself depending on its arguments and data. The
 * helpers build the argument dictionary a screen takes, find its grid, and select a row before
 * pressing a button inside Dialogs.Answer so that the modal dialogs it opens are filled and
 * confirmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xilium.CefGlue.Demo.Prints;
using Xunit;

namespace Tests
{
    public class PrintScreenTests
    {
        static Dictionary<string, string> Args(params string[] pairs)
        {
            // Splits each pair at the first '=' only, so a value keeps any later '=' and "flagid="
            // gives an empty value; a repeated key throws.
            return pairs.Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
        }

        static StyleList Open(Dictionary<string, string> args)
        {
            var list = new StyleList(args);
            list.Show();
            return list;
        }

        static DataGridView Grid(Form form) { return (DataGridView)form.Controls.Find("dGridView", true)[0]; }

        static string[] Rows(Form form, int column)
        {
            return Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value.ToString()).ToArray();
        }

        static void Click(Form form, string button, int row, Action<Form> fill = null)
        {
            // Making a cell of the row current selects the style that the button acts on.
            Grid(form).CurrentCell = Grid(form).Rows[row].Cells[0];
            Dialogs.Answer(DialogResult.OK, ((Button)form.Controls.Find(button, true)[0]).PerformClick, fill);
        }

        [Fact]
        public void StyleListListsAndChangesStyles()
        {
            using (new DemoService())
            {
                var list = Open(Args("flagid=sale", "orderid=1", "isencrypt=0"));
                // Column 3 holds the style type and column 5 the printer; the system style has no
                // printer.
                Assert.Equal(new[] { "系统样式", "私有样式" }, Rows(list, 3));
                Assert.Equal(new[] { "", "Office-Printer" }, Rows(list, 5));

                // fill runs for every modal dialog, so the name and printer are set only when the
                // dialog is a StyleName.
                Click(list, "btnEditName", 1, f => { if (f is StyleName) { ((StyleName)f).ReportName = "门店样式"; ((StyleName)f).PrinterName = "门店打印机"; } });
                Assert.Equal(("门店样式", "门店打印机"), (Rows(list, 1)[1], Rows(list, 5)[1]));
                Click(list, "btnDefault", 1);
                // Making row 1 the default also changes row 0 in column 2, so only one style is
                // marked as default.
                Assert.Equal(new[] { "否", "是" }, Rows(list, 2));
                Click(list, "btnCopyAdd", 1);
                // The copy is added as id 4, with (复制) appended to the source's name, and it keeps
                // the private type and the source's printer.
                Assert.Equal(new[] { "1", "2", "4" }, Rows(list, 0));
                Assert.Equal(("门店样式(复制)", "私有样式", "门店打印机"), (Rows(list, 1)[2], Rows(list, 3)[2], Rows(list, 5)[2]));

                Click(list, "btnDelete", 0);
                // Deleting row 0, the system style, leaves all three rows; deleting the copy in
                // row 2 then removes it.
                Assert.Equal(3, Grid(list).Rows.Count);
                Click(list, "btnDelete", 2);
                Assert.Equal(new[] { "1", "2" }, Rows(list, 0));

                string page = null;
                // fill runs on every timer tick while the dialog is open, so ?? keeps only the
                // first text read from the open PrintBill.
                Click(list, "btnPrint", 1, f => page = page ?? Application.OpenForms.OfType<PrintBill>().Single().Controls[0].Controls[0].Text);
                Assert.Equal("XS-0001 东城汽配 530.00", page);
                list.Close();
            }
        }

        [Fact]
        public void StyleEditAddsAndEditsATemplate()
        {
            using (new DemoService())
            {
                // BillId names the bill for a new style; the edit form below takes RdlcId instead.
                var add = new StyleEdit { BillType = "sale", BillId = "1", Action = "add" };
                add.Show();
                add.Controls.OfType<TextBox>().First().Text = "新样式";
                add.Controls.OfType<TextBox>().Last().Text = "单号 {Datatable_Report.docno}";
                // The first button saves, and the form's DialogResult becomes OK once it has.
                Dialogs.Answer(DialogResult.OK, add.Controls.OfType<Button>().First().PerformClick);
                Assert.Equal(DialogResult.OK, add.DialogResult);

                // The style added above is id 4, so the edit form loads the name and body just
                // saved.
                var edit = new StyleEdit { BillType = "sale", RdlcId = "4", ParamsIsEncrypted = "0", Action = "edit" };
                edit.Show();
                Assert.Equal(("新样式", "单号 {Datatable_Report.docno}"), (edit.Controls.OfType<TextBox>().First().Text, edit.Controls.OfType<TextBox>().Last().Text));

                var list = Open(Args("flagid=sale", "orderid=1", "isencrypt=0"));
                Assert.Equal("新样式", Rows(list, 1)[2]);
                list.Close();
            }
        }

        [Fact]
        public void StyleListTakesEncryptedAndQueryModeArguments()
        {
            using (new DemoService())
            {
                // With isencrypt=1 the bill type and id arrive encrypted with
                // BLLBarCode.DesEncrypt, and the screen still finds both styles.
                var encrypted = Open(Args("flagid=" + BLLBarCode.DesEncrypt("sale"), "orderid=" + BLLBarCode.DesEncrypt("1"), "isencrypt=1"));
                Assert.Equal(2, Grid(encrypted).Rows.Count);
                encrypted.Close();

                var query = Args("flagid=sale", "orderid=1", "isencrypt=0", "printflag=3", "parameterid=7", "rentid=200", "chainid=1", "tt=token", "userid=u1");
                var other = Open(query);
                Assert.Equal(new[] { "系统样式" }, Rows(other, 3));
                // These query-mode arguments switch AppUtil to local mode (LocalOrWeb 1) with the
                // rent id and token from the query, and the list then shows only the system style.
                Assert.Equal((1, "200", "token"), (AppUtil.LocalOrWeb, AppUtil.CurrentRentId, AppUtil.LocalToken));
                other.Close();
                // LocalOrWeb is static, so it is reset to keep the next screen in web mode.
                AppUtil.LocalOrWeb = 0;

                // Without a parameter id the screen says so and closes once it is shown.
                query["parameterid"] = "";
                StyleList unqueried = null;
                // The constructor itself opens the message dialog, so Answer wraps the
                // construction; the form is not disposed until it is shown.
                Assert.NotNull(Dialogs.Answer(DialogResult.OK, () => unqueried = new StyleList(query)));
                Assert.False(unqueried.IsDisposed);
                // Application.Run shows the form, the form then closes and disposes itself, and
                // that ends the run.
                Application.Run(unqueried);
                Assert.True(unqueried.IsDisposed);
                // Without a parameter id, LocalOrWeb is not switched to local mode.
                Assert.Equal(0, AppUtil.LocalOrWeb);
            }
        }

        [Fact]
        public void PrintBillReportShowsAndPrintsTheReport()
        {
            using (new DemoService())
            {
                var key = "销售单 XS-0001";
                string page = null;
                var report = new PrintBillReport(Args("flagid=" + BLLBarCode.DesEncrypt("stock"), "reportid=3", "isview=0", "isencrypt=1", "id=" + BLLBarCode.DesEncrypt("1"), "parameterid=" + BLLBarCode.DesEncrypt("5")));
                // With isview=0 the report prints and then closes and disposes itself inside Show,
                // so Show throws; page is read from the report's inner control while the print
                // dialog is open.
                Dialogs.Answer(DialogResult.OK, () => Assert.Throws<ObjectDisposedException>(() => report.Show()), f => page = report.Controls[0].Controls[0].Text);
                Assert.StartsWith("库存 KC-2026-12 2026-12-10", page);
                Assert.Contains("机油滤清器  库存 85", page);
                Assert.True(report.IsDisposed);

                report = new PrintBillReport(Args("flagid=sale", "reportid=1", "isview=0"));
                // When the print dialog is cancelled, Show returns normally and the report stays
                // open.
                Dialogs.Answer(DialogResult.Cancel, report.Show, f => page = report.Controls[0].Controls[0].Text);
                Assert.StartsWith(key, page);
                Assert.False(report.IsDisposed);
                report.Close();
            }
        }

        [Fact]
        public void PrintBillReportClosesWhenArgumentsOrDataAreMissing()
        {
            using (new DemoService())
            {
                // An empty bill type, a report id of 0, and a bill type with no data each make the
                // report close itself.
                foreach (var args in new[] { Args("flagid=", "reportid=1", "isview=0"), Args("flagid=sale", "reportid=0", "isview=0"), Args("flagid=none", "reportid=9", "isview=0") })
                {
                    var report = new PrintBillReport(args);
                    // Mono's Show reports the form that closed and disposed itself while loading.
                    Assert.NotNull(Dialogs.Answer(DialogResult.OK, () => Assert.Throws<ObjectDisposedException>(() => report.Show())));
                    Assert.True(report.IsDisposed);
                }
            }
        }
    }
}
