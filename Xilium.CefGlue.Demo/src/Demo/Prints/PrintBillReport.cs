/*
 * Shows and prints a report in a maximized form. The constructor reads the bill type, report id,
 * view flag and optional ids from an argument dictionary, decrypting some of them when flagged.
 * The Load handler fetches report data and a template through BLLPrint.GetReportPrintInfo, renders
 * them with Stimulsoft into the embedded viewer, prints, and closes once the print dialog returns
 * OK. Every failure path shows a message and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using XFrame;
using XFrame.Util;
using Common;
using Stimulsoft.Report;
using Xilium.CefGlue.Common;

namespace Xilium.CefGlue.Demo.Prints {
	public class PrintBillReport : Form {
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private Stimulsoft.Report.Viewer.StiViewerControl stiViewerControl1;

        /// <summary>
        /// 单据类型
        /// </summary>
        private string BillType {
            get;
            set;
        }

        /// <summary>
        /// 参数表是否加密
        /// </summary>
        private string ParamsIsEncrypted
        {
            get;
            set;
        }
        /// <summary>
        /// ParameterId 打印模块编号
        /// </summary>
        public string ParameterId {
            get;
            set;
        }

        /// <summary>
        /// IsView
        /// </summary>
        public int IsView {
            get;
            set;        
        }

        /// <summary>
        /// 批次
        /// </summary>
        public string SaleBatch {
            get;
            set;
        }

        /// <summary>
        /// 单据Id 
        /// </summary>
        public string id {
            get;
            set;
        }

        /// <summary>
        /// 报表ID
        /// </summary>
        public string ReportID {
            get;
            set;
        }

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// flagid, reportid and isview are read with the dictionary indexer, so a missing key
        /// throws KeyNotFoundException. id, salebatch, parameterid and isencrypt fall back to "0",
        /// "0", a single space and "0".
        /// </summary>
        public PrintBillReport(Dictionary<string, string> arg) {
            InitializeComponent();
            this.WindowState = FormWindowState.Maximized;

            BillType = _c.IfNull(arg["flagid"]); //单据类型
            ReportID = _c.IfNull(arg["reportid"]);  //样式编码
            IsView = _c.ToInt(_c.IfNull(arg["isview"]));
            id = _c.IfNull(arg.ContainsKey("id") ? arg["id"] : "0");
            SaleBatch = _c.IfNull(arg.ContainsKey("salebatch") ? arg["salebatch"] :"0");
            ParameterId = _c.IfNull(arg.ContainsKey("parameterid") ? arg["parameterid"] : " ");
             ParamsIsEncrypted = _c.IfNull(arg.ContainsKey("isencrypt") ? arg["isencrypt"] : "0");
            //如果是加密的后台传过来的则解密
            if ("1".Equals(ParamsIsEncrypted))
            {
                Security security = new Security();
                BillType = security.DecryptQueryString(BillType);
                if (SaleBatch == "0")//不是合并打印的情况下，才解密单据ID和打印模块ID。因为合并打印平台那里没加密，也没必要解密
                {
                    ParameterId = security.DecryptQueryString(ParameterId);
                    id = security.DecryptQueryString(id);
                }
            }
        }

        /// <summary>
        /// Showreport, Printreport and the background worker read this property. The Load handler
        /// builds and prints its own local report instead of setting it.
        /// </summary>
        protected StiReport Report {
        get;
        set;
        }

        private void PrintBillReport_Load(object sender, EventArgs e) {
            try {
                // This check runs before any server call: an empty bill type, or a report id for
                // which _c.ToInt gives 0, shows a message and closes the form.
                if (string.IsNullOrEmpty(BillType) || _c.ToInt(ReportID) == 0) {
                    MessageBox.Show("单据信息不完整,单据类型、打印样式或单据信息为空,打印失败！");
                    this.Close();
                    return;
                }

                //获取打印数据,并取得返回结果
                var resPacket = new BLLPrint().GetReportPrintInfo(BillType, ReportID, string.Empty, IsView, ParameterId);
                if (resPacket.State > 0) {
                    //准备报表
                    StiReport stireport = new StiReport();
                    DataTable style_table = resPacket.GetResultItemValue("report_style") as DataTable;

                    byte[] reports = new byte[0];
                    // The template bytes stay empty when there is no style row or its reports cell
                    // is empty. A DBNull cell turns into an empty string, so it is skipped before
                    // the byte[] cast.
                    if (style_table != null && style_table.Rows.Count > 0) {
                        if (!style_table.Rows[0]["reports"].ToString().Equals("")) {
                            reports = (byte[])style_table.Rows[0]["reports"];
                        }
                    }

                    // Table 0 is registered as Datatable_Report and each further table as
                    // Datatable_Report plus its index, so three tables give Datatable_Report,
                    // Datatable_Report1 and Datatable_Report2. A missing main_data set throws and
                    // ends in the catch below.
                    DataSet ds = resPacket.GetResultItemValue("main_data") as DataSet;
                    stireport.RegData("Datatable_Report", ds.Tables[0]);
                    //远程获取要打印的大表格
                    for (int i = 1; i < ds.Tables.Count; i++)
                        stireport.RegData("Datatable_Report" + i, ds.Tables[i]);
                    if (reports.Length > 0) {
                        stireport.Load(reports);
                    }
                    stireport.Render(true);//渲染
                    if (stireport == null)
                        return;
                    //把报表在StimulsoftReportViewer控件中显示
                    this.stiViewerControl1.Report = stireport;
                    this.stiViewerControl1.FirstPage();

                    //设置打印机
                    string style_printname = string.Empty;
                    // The printer named in the style row is applied to the compiled report only
                    // when the printername column exists, a row is present and _v.IsNotEmpty
                    // accepts the value.
                    if (style_table != null && style_table.Columns.Contains("printername")
                        && style_table.Rows.Count > 0 && _v.IsNotEmpty(style_printname = _c.IfNull(style_table.Rows[0]["printername"]))) {
                        stireport.CompiledReport.PrinterSettings.PrinterName = style_printname;
                    }
                    //打印
                    this.stiViewerControl1.Report.Print();//打印,可自动选择下一份纸张打印  

                    //判断是否点击打印按钮并且正常打印后退出
                    if (stireport.CompiledReport != null) {
                        // The dialog result is read from the compiled report when there is one,
                        // and from the report itself otherwise. Only OK closes the form, so
                        // cancelling leaves the preview open.
                        if (stireport.CompiledReport.PrinterSettings.PrintDialogResult == System.Windows.Forms.DialogResult.OK) {
                            this.Close();
                        }
                    } else {
                        if (stireport.PrinterSettings.PrintDialogResult == System.Windows.Forms.DialogResult.OK) {
                            this.Close();
                        }
                    }
                } else {
                    MessageBox.Show(resPacket.Message);
                    this.Close();
                }
            } catch (Exception ex) {
                // Any exception from fetching, rendering or printing is logged, shown in a message
                // box, and closes the form.
                Loger.WriteServerLog(ex.Message, "PrintBill.PrintBill_Load", ex);
                MessageBox.Show(ex.Message);
                this.Close();
            }
        }
        /// <summary>
        /// Renders Report and shows it from its first page, doing nothing while Report is null.
        /// Exceptions are rethrown to the caller.
        /// </summary>
        protected void Showreport() {
            if (!(null == Report)) {
                try {
                    Report.Render(true);
                    this.stiViewerControl1.Report = Report;
                    stiViewerControl1.FirstPage();
                } catch (Exception ex) {
                    throw ex;
                }
            }

        }

        protected void Printreport() {
            if (!(null == Report)) {
                try {
                    Report.Print();
                } catch (Exception ex) {
                    throw ex;
                }
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e) {
            if (!(null == Report)) {
                // DoWork runs off the UI thread, so the viewer update is marshalled back with
                // Invoke onto the thread that owns the control.
                this.stiViewerControl1.Invoke(new MethodInvoker(this.Showreport));
            }
        }

        private void PrintBillReport_FormClosed(object sender, FormClosedEventArgs e) {
            this.Dispose();
        }

        private void PrintBillReport_KeyPress(object sender, KeyPressEventArgs e) {
            // Char 27 is Escape. KeyPreview is set in InitializeComponent, so the form receives
            // this key even while the viewer has focus.
            if (e.KeyChar == 27) {
                this.Dispose();
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintBillReport));
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.stiViewerControl1 = new Stimulsoft.Report.Viewer.StiViewerControl();
            this.SuspendLayout();
            // 
            // stiViewerControl1
            // 
            this.stiViewerControl1.AllowDrop = true;
            this.stiViewerControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.stiViewerControl1.Location = new System.Drawing.Point(1, 0);
            this.stiViewerControl1.Name = "stiViewerControl1";
            this.stiViewerControl1.Report = null;
            this.stiViewerControl1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.stiViewerControl1.ShowBookmarksPanel = false;
            this.stiViewerControl1.ShowCloseButton = false;
            this.stiViewerControl1.ShowComboBoxZoom = false;
            this.stiViewerControl1.ShowContextMenu = false;
            this.stiViewerControl1.ShowDotMatrixModeButton = false;
            this.stiViewerControl1.ShowEditor = false;
            this.stiViewerControl1.ShowFind = false;
            this.stiViewerControl1.ShowFirstPage = false;
            this.stiViewerControl1.ShowFullScreen = false;
            this.stiViewerControl1.ShowHorScrollBar = false;
            this.stiViewerControl1.ShowLastPage = false;
            this.stiViewerControl1.ShowNextPage = false;
            this.stiViewerControl1.ShowOpen = false;
            this.stiViewerControl1.ShowPageControl = false;
            this.stiViewerControl1.ShowPageDelete = false;
            this.stiViewerControl1.ShowPageDesign = false;
            this.stiViewerControl1.ShowPageNew = false;
            this.stiViewerControl1.ShowPageSize = false;
            this.stiViewerControl1.ShowPageViewMode = false;
            this.stiViewerControl1.ShowPreviousPage = false;
            this.stiViewerControl1.ShowSendEMail = false;
            this.stiViewerControl1.ShowSendEMailDocumentFile = false;
            this.stiViewerControl1.ShowSliderZoom = false;
            this.stiViewerControl1.ShowStatusBar = false;
            this.stiViewerControl1.ShowThumbsPanel = false;
            this.stiViewerControl1.ShowViewModeContinuous = false;
            this.stiViewerControl1.ShowViewModeMultiplePages = false;
            this.stiViewerControl1.ShowViewModeSinglePage = false;
            this.stiViewerControl1.ShowZoom = false;
            this.stiViewerControl1.ShowZoomMultiplePages = false;
            this.stiViewerControl1.ShowZoomOnePage = false;
            this.stiViewerControl1.ShowZoomPageWidth = false;
            this.stiViewerControl1.ShowZoomTwoPages = false;
            this.stiViewerControl1.Size = new System.Drawing.Size(590, 372);
            this.stiViewerControl1.TabIndex = 0;
            this.stiViewerControl1.ThumbsPanelEnabled = false;
            // 
            // PrintBillReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 373);
            this.Controls.Add(this.stiViewerControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "PrintBillReport";
            this.Text = "打印";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PrintBillReport_FormClosed);
            this.Load += new System.EventHandler(this.PrintBillReport_Load);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.PrintBillReport_KeyPress);
            this.ResumeLayout(false);

        }

        #endregion
	}
}
