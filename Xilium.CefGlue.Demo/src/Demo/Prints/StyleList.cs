/*
 * Shows the print styles for one bill type in a grid and runs delete, add, edit, rename,
 * set-default, copy and print on the chosen row. The constructor reads a dictionary of arguments,
 * sets values on AppUtil, and may decrypt the bill type and bill id; Load then checks the user by
 * token and fills the grid through Bindata. Each row action takes the first selected row, or else
 * the row of the current cell, and reads its cells by position: 0 is the id, 1 the name, 2 the
 * default flag and 3 the category. Actions that change data call BLLBarCode.PrintStyleOperation
 * with a verb and reload the grid when State is above zero.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using XFrame.Util;

namespace Xilium.CefGlue.Demo.Prints
{
    public partial class StyleList : Form
    {
        private string BillType { get; set; }
        private string BillId { get; set; }
        /// <summary>
        /// Holds the raw isencrypt argument; decryption runs only when it equals "1".
        /// </summary>
        private string ParamsIsEncrypted { get; set; }
        //查询打印标志
        private string PrintFlag { get; set; }
        //查询参数ID
        private string ParameterId { get; set; }
        //是否查询
        private int IsView { get; set; }

        /// <summary>
        /// The same dictionary object the caller passed in, so the rdlcid key that btnPrint_Click
        /// writes is visible to the caller too.
        /// </summary>
        Dictionary<string, string> Args { get; set; }
        public StyleList(Dictionary<string, string> args)
        {
            InitializeComponent();
            Args = args;
            // The indexer throws KeyNotFoundException when flagid, orderid or isencrypt is
            // missing; in query mode, printflag, parameterid, rentid, chainid, tt and userid are
            // read the same way.
            BillType = args["flagid"]._IfNull();
            BillId = args["orderid"]._IfNull();
            ParamsIsEncrypted = args["isencrypt"]._IfNull();
            AppUtil.LocalOrWeb = 0;
            IsView = 0;
            // More than seven entries switch on query mode: the print flag and parameter id are
            // read, and the AppUtil session values are set before LocalOrWeb becomes 1.
            if (args.Count > 7)
            {
                IsView = 1;
                PrintFlag = args["printflag"]._IfNull();
                ParameterId = args["parameterid"]._IfNull();
                if (string.IsNullOrEmpty(ParameterId))
                {
                    MessageBox.Show("请先查询！");
                    // The form has no window yet, so it closes as soon as it is shown, and loads no
                    // styles.
                    this.Load -= StyleList_Load;
                    this.Shown += btnClose_Click;
                    return;
                }
                // These static values are shared with every other form that reads AppUtil; they
                // are set only after a non-empty parameter id has been found.
                AppUtil.CurrentRentId = args["rentid"]._IfNull();
                AppUtil.CurrentChainId = args["chainid"]._IfNull();
                AppUtil.LocalToken = args["tt"]._IfNull();
                AppUtil.CurrentUserCode = args["userid"]._IfNull();
                AppUtil.LocalOrWeb = 1;
            }
            // Each id is decrypted only if it is non-empty; if the second decryption throws,
            // BillType keeps its decrypted value and BillId keeps the raw one, and the error text
            // is only shown.
            if (!string.IsNullOrEmpty(ParamsIsEncrypted) && "1".Equals(ParamsIsEncrypted))
            {
                try
                {
                    Security mysec = new Security();
                    if (!string.IsNullOrEmpty(BillType))
                    {
                        BillType = mysec.DecryptQueryString(BillType);
                    }
                    if (!string.IsNullOrEmpty(BillId))
                    {
                        BillId = mysec.DecryptQueryString(BillId);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Fetches the styles and copies them into a fresh display table whose column order (id,
        /// name, default flag, category, remarks, and then the printer column when there is one)
        /// must match the cell indexes the buttons read.
        /// </summary>
        public void Bindata()
        {
            // Outside query mode PrintFlag is empty, so "3" is sent as the flag.
            var data = new BLLBarCode().GetPrintStyles(BillType, string.IsNullOrEmpty(PrintFlag) ? "3" : PrintFlag);
            //编号      报表样式      是否默认样式     样式类别    备注
            DataTable temData = new DataTable();
            temData.Columns.Add(new DataColumn("编号", System.Type.GetType("System.Int32")));
            temData.Columns.Add(new DataColumn("报表样式", System.Type.GetType("System.String")));
            temData.Columns.Add(new DataColumn("是否默认样式", System.Type.GetType("System.String")));
            temData.Columns.Add(new DataColumn("样式类别", System.Type.GetType("System.String")));
            temData.Columns.Add(new DataColumn("备注", System.Type.GetType("System.String")));
            DataTable tbData = null;
            // Rows are built only when State is above zero and the result holds a DataTable under
            // "table"; in any other case the service message is shown and the grid keeps its old
            // data.
            if (data.State > 0 && (tbData = data.GetResultItemValue("table") as DataTable) != null)
            {
                //增加默认打印机列
                bool IsExistPrinter=tbData.Columns.Contains("printername");
                 DataTable dtclone=null;
                if (!IsExistPrinter)
                {
                    // ToTable with distinct set to true drops rows that repeat every listed
                    // column; the printer column joins the list, and the display table, only when
                    // the source has it.
                    dtclone = tbData.DefaultView.ToTable(true, "reportid", "reportname", "isdefalutname", "rentid", "remarks");
                }
                else
                { 
                    dtclone = tbData.DefaultView.ToTable(true, "reportid", "reportname", "isdefalutname", "rentid","remarks","printername");
                    temData.Columns.Add(new DataColumn("默认打印机", System.Type.GetType("System.String")));
                }
               
                foreach (DataRow rData in dtclone.Rows)
                {
                    var temRow = temData.NewRow();
                    // A rentid of "-1" marks a system style and any other value marks a private
                    // style; the buttons test for the system text in column 3 to refuse changes.
                    if (rData["rentid"]._IfNull() != "-1")
                    {
                        temRow["样式类别"] = "私有样式";
                    }
                    else
                    {
                        temRow["样式类别"] = "系统样式";
                    }
                    temRow["编号"] = rData["reportid"]._ToInt();
                    temRow["报表样式"] = rData["reportname"]._IfNull();
                    temRow["是否默认样式"] = rData["isdefalutname"]._IfNull();
                    temRow["备注"] = rData["remarks"]._IfNull();
                    if (IsExistPrinter)
                    {
                        temRow["默认打印机"] = rData["printername"]._IfNull();
                    }
                    temData.Rows.Add(temRow);
                }
                this.dGridView.DataSource = temData;
            }
            else
            {
                MessageBox.Show(data.Message.Trim());
            }
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // The first check fails only when there are no selected rows and no current cell, so a
            // single focused cell is enough to pick a row.
            if (dGridView.SelectedRows.Count == 0 && dGridView.CurrentCell == null)
            {
                MessageBox.Show("请选择一行样式！");
                return;
            }
            string RdlcId = string.Empty;
            string PrintType = string.Empty;
            int CurrentIndex = 0;
            if (dGridView.SelectedRows.Count == 0)
            {
                RdlcId = dGridView.CurrentCell.OwningRow.Cells[0].Value._IfNull();
                PrintType = dGridView.CurrentCell.OwningRow.Cells[3].Value._IfNull().Trim();
                CurrentIndex = dGridView.CurrentCell.OwningRow.Index;
            }
            else
            {
                RdlcId = dGridView.SelectedRows[0].Cells[0].Value._IfNull();
                PrintType = dGridView.SelectedRows[0].Cells[3].Value._IfNull().Trim();
                CurrentIndex = dGridView.SelectedRows[0].Index;
            }
            // A system style is refused before any call; unlike the other actions, an empty id is
            // not checked here.
            if (!string.IsNullOrEmpty(PrintType) && PrintType.Equals("系统样式", StringComparison.CurrentCultureIgnoreCase))
            {
                MessageBox.Show("系统样式不允许删除！");
                return;
            }
            var result = new BLLBarCode().PrintStyleOperation("delete", BillType, "", RdlcId, "", "");
            if (result.State > 0)
            {
                // The row is removed locally by its index instead of reloading, and the service
                // message is shown whether or not the delete worked.
                dGridView.Rows.RemoveAt(CurrentIndex);
            }
            MessageBox.Show(result.Message);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            Bindata();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            //新增
            StyleEdit frmEdit = new StyleEdit();
            frmEdit.BillId = BillId;
            frmEdit.BillType = BillType;
            frmEdit.RdlcId = string.Empty;
            frmEdit.IsView = IsView;
            frmEdit.ParameterId = ParameterId;
            frmEdit.Action = "add";
            frmEdit.ShowDialog();
            Bindata();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (dGridView.SelectedRows.Count == 0 && dGridView.CurrentCell == null)
            {
                MessageBox.Show("请选择一行样式！");
                return;
            }
            string RdlcId = string.Empty;
            string PrintType = string.Empty;
            if (dGridView.SelectedRows.Count == 0)
            {
                RdlcId = dGridView.CurrentCell.OwningRow.Cells[0].Value._IfNull();
                PrintType = dGridView.CurrentCell.OwningRow.Cells[3].Value._IfNull().Trim();
            }
            else
            {
                RdlcId = dGridView.SelectedRows[0].Cells[0].Value._IfNull();
                PrintType = dGridView.SelectedRows[0].Cells[3].Value._IfNull().Trim();
            }
            if (string.IsNullOrEmpty(RdlcId.Trim()))
            {
                MessageBox.Show("编号不存在！");
            }
            else
            {
                if (!string.IsNullOrEmpty(PrintType) && PrintType.Equals("系统样式", StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show("系统样式不允许编辑修改！");
                    return;
                }
                else
                {
                    StyleEdit frmEdit = new StyleEdit();
                    frmEdit.BillId = BillId;
                    frmEdit.BillType = BillType;
                    frmEdit.IsView = IsView;
                    frmEdit.RdlcId = RdlcId.Trim();
                    frmEdit.ParameterId = ParameterId;
                    // BillId and BillType were already decrypted in the constructor when that
                    // worked, so the child form gets "0" as its flag; the grid reloads after the
                    // dialog closes.
                    frmEdit.ParamsIsEncrypted = "0";
                    frmEdit.Action = "edit";
                    frmEdit.ShowDialog();
                    Bindata();
                }
            }
        }

        private void btnEditName_Click(object sender, EventArgs e)
        {
            if (dGridView.SelectedRows.Count == 0 && dGridView.CurrentCell == null)
            {
                MessageBox.Show("请选择一行样式！");
                return;
            }
            string RdlcId = string.Empty;
            string PrintType = string.Empty;
            string ReportName = string.Empty;
            string PrinterName = string.Empty;
            if (dGridView.SelectedRows.Count == 0)
            {
                RdlcId = dGridView.CurrentCell.OwningRow.Cells[0].Value._IfNull();
                ReportName = dGridView.CurrentCell.OwningRow.Cells[1].Value._IfNull();
                // Cell 2 holds the default-style text even though it lands in PrinterName; it
                // becomes the last argument of the rename call, 1 when it reads 是 and 0 otherwise.
                PrinterName = dGridView.CurrentCell.OwningRow.Cells[2].Value._IfNull();
                PrintType = dGridView.CurrentCell.OwningRow.Cells[3].Value._IfNull().Trim();
            }
            else
            {
                RdlcId = dGridView.SelectedRows[0].Cells[0].Value._IfNull();
                ReportName = dGridView.SelectedRows[0].Cells[1].Value._IfNull();
                PrinterName = dGridView.SelectedRows[0].Cells[2].Value._IfNull();
                PrintType = dGridView.SelectedRows[0].Cells[3].Value._IfNull().Trim();
            }
            if (string.IsNullOrEmpty(RdlcId.Trim()))
            {
                MessageBox.Show("编号不存在！");
            }
            else
            {
                if (!string.IsNullOrEmpty(PrintType) && PrintType.Equals("系统样式", StringComparison.CurrentCultureIgnoreCase))
                {
                    MessageBox.Show("系统样式不允许编辑！");
                    return;
                }
                else
                {
                    StyleName frmname = new StyleName();
                    frmname.ReportName = ReportName.Trim();
                    frmname.ShowDialog();
                    if (frmname.DialogResult == DialogResult.OK)
                    {
                        // Apostrophes are removed from the new name, so a'b is sent as ab; the
                        // printer name from the dialog goes as the third argument.
                        string temFileName = frmname.ReportName.Replace("'", "");
                        string temPrinterName = frmname.PrinterName;
                        frmname.Close();
                        frmname.Dispose();
                        var result = new BLLBarCode().PrintStyleOperation("rename", BillType, temPrinterName, RdlcId, temFileName, "",null, PrinterName.Equals("是", StringComparison.CurrentCultureIgnoreCase) ? 1 : 0);
                        // The grid reloads only when the rename works; a failed rename shows no
                        // message.
                        if (result.State > 0)
                        {
                            Bindata();
                        }
                    }
                    else
                    {
                        frmname.Dispose();
                    }
                }
            }
        }

        private void btnDefault_Click(object sender, EventArgs e)
        {
            if (dGridView.SelectedRows.Count == 0 && dGridView.CurrentCell == null)
            {
                MessageBox.Show("请选择一行样式！");
                return;
            }
            string RdlcId = string.Empty;
            string ReportName = string.Empty;
            if (dGridView.SelectedRows.Count == 0)
            {
                RdlcId = dGridView.CurrentCell.OwningRow.Cells[0].Value._IfNull();
                ReportName = dGridView.CurrentCell.OwningRow.Cells[1].Value._IfNull();
            }
            else
            {
                RdlcId = dGridView.SelectedRows[0].Cells[0].Value._IfNull();
                ReportName = dGridView.SelectedRows[0].Cells[1].Value._IfNull();
            }
            if (string.IsNullOrEmpty(RdlcId.Trim()))
            {
                MessageBox.Show("编号不存在！");
            }
            else
            {
                // Set-default and copy send BillId as the third argument and differ in the verb
                // and the last number, 1 here and 0 for copy; on failure both keep the grid as it
                // is and show nothing.
                var result = new BLLBarCode().PrintStyleOperation("setdefault", BillType, BillId, RdlcId, ReportName, "", null, 1);
                if (result.State > 0)
                {
                    Bindata();
                }
            }
        }

        private void btnCopyAdd_Click(object sender, EventArgs e)
        {
            if (dGridView.SelectedRows.Count == 0 && dGridView.CurrentCell == null)
            {
                MessageBox.Show("请选择一行样式！");
                return;
            }
            string RdlcId = string.Empty;
            string ReportName = string.Empty;
            if (dGridView.SelectedRows.Count == 0)
            {
                RdlcId = dGridView.CurrentCell.OwningRow.Cells[0].Value._IfNull();
                ReportName = dGridView.CurrentCell.OwningRow.Cells[1].Value._IfNull();
            }
            else
            {
                RdlcId = dGridView.SelectedRows[0].Cells[0].Value._IfNull();
                ReportName = dGridView.SelectedRows[0].Cells[1].Value._IfNull();
            }
            if (string.IsNullOrEmpty(RdlcId.Trim()))
            {
                MessageBox.Show("编号不存在！");
            }
            else
            {
                var result = new BLLBarCode().PrintStyleOperation("copyadd", BillType, BillId, RdlcId, ReportName, "", null, 0);
                if (result.State > 0)
                {
                    Bindata();
                }
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            if (dGridView.SelectedRows.Count == 0 && dGridView.CurrentCell == null)
            {
                MessageBox.Show("请选择一行样式！");
                return;
            }
            string RdlcId = string.Empty;
            if (dGridView.SelectedRows.Count == 0)
            {
                RdlcId = dGridView.CurrentCell.OwningRow.Cells[0].Value._IfNull();
            }
            else
            {
                RdlcId = dGridView.SelectedRows[0].Cells[0].Value._IfNull();
            }
            if (string.IsNullOrEmpty(RdlcId.Trim()))
            {
                MessageBox.Show("编号不存在！");
            }
            else
            {
                // The shared Args dictionary gets the chosen id and is handed whole to PrintBill,
                // so the print form sees the raw, possibly still encrypted, flagid and orderid
                // rather than the decrypted fields.
                Args["rdlcid"] = RdlcId;
                PrintBill frmPrint = new PrintBill(Args);
                frmPrint.IsView = IsView;
                frmPrint.ParameterId = ParameterId;
                frmPrint.ShowDialog();
            }
        }

        private void StyleList_Load(object sender, EventArgs e)
        {
            // A zero result shows a failure message and closes the form before any data is loaded;
            // any other value loads the grid.
            var checkResult = new BLLBarCode().CheckUserByToken("");
            if (checkResult == 0)
            {
                MessageBox.Show("验证失败，请重试？");
                this.btnClose_Click(null, null);
            }
            else
            {
                Bindata();
            }
        }

        private void StyleList_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing on close also covers a form shown with ShowDialog, which Close alone does
            // not dispose; once closed, the form cannot be shown again.
            Dispose();
        }
    }
}
