using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Common;
using Stimulsoft.Report;
using XFrame.Util;
using Xilium.CefGlue.Common;

namespace Xilium.CefGlue.Demo.Prints
{
    /// <summary>
    /// 单据打印：按样式 rdlcid 取单据数据和模板，预览并打印
    /// </summary>
    public class PrintBill : Form
    {
        private readonly Stimulsoft.Report.Viewer.StiViewerControl stiViewerControl1 = new Stimulsoft.Report.Viewer.StiViewerControl { Dock = DockStyle.Fill };

        private string BillType { get; set; }
        private string BillId { get; set; }
        private string RdlcId { get; set; }
        public int IsView { get; set; }
        public string ParameterId { get; set; }

        public PrintBill(Dictionary<string, string> arg)
        {
            Text = "打印";
            Name = "PrintBill";
            ClientSize = new System.Drawing.Size(592, 373);
            Controls.Add(stiViewerControl1);
            Load += PrintBill_Load;
            BillType = arg["flagid"]._IfNull();
            BillId = arg["orderid"]._IfNull();
            RdlcId = arg["rdlcid"]._IfNull();
            //如果是加密的后台传过来的则解密
            if ("1".Equals(arg.ContainsKey("isencrypt") ? arg["isencrypt"] : "0"))
            {
                Security security = new Security();
                BillType = security.DecryptQueryString(BillType);
                BillId = security.DecryptQueryString(BillId);
            }
        }

        private void PrintBill_Load(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(BillType) || _c.ToInt(RdlcId) == 0)
                {
                    MessageBox.Show("单据信息不完整,单据类型、打印样式或单据信息为空,打印失败！");
                    this.Close();
                    return;
                }
                var resPacket = new BLLPrint().GetPrintInfo(BillType, BillId, RdlcId, string.Empty, IsView, ParameterId);
                if (resPacket.State < 1)
                {
                    MessageBox.Show(resPacket.Message);
                    this.Close();
                    return;
                }
                StiReport stireport = new StiReport();
                DataTable style_table = resPacket.GetResultItemValue("report_style") as DataTable;
                DataSet ds = resPacket.GetResultItemValue("main_data") as DataSet;
                stireport.RegData("Datatable_Report", ds.Tables[0]);
                for (int i = 1; i < ds.Tables.Count; i++)
                    stireport.RegData("Datatable_Report" + i, ds.Tables[i]);
                if (style_table != null && style_table.Rows.Count > 0 && !style_table.Rows[0]["reports"].ToString().Equals(""))
                {
                    stireport.Load((byte[])style_table.Rows[0]["reports"]);
                }
                stireport.Render(true);
                this.stiViewerControl1.Report = stireport;
                this.stiViewerControl1.FirstPage();
                string style_printname = string.Empty;
                if (style_table != null && style_table.Rows.Count > 0 && _v.IsNotEmpty(style_printname = _c.IfNull(style_table.Rows[0]["printername"])))
                {
                    stireport.CompiledReport.PrinterSettings.PrinterName = style_printname;
                }
                stireport.Print();
                if (stireport.CompiledReport.PrinterSettings.PrintDialogResult == DialogResult.OK)
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Loger.WriteServerLog(ex.Message, "PrintBill.PrintBill_Load", ex);
                MessageBox.Show(ex.Message);
                this.Close();
            }
        }
    }
}
