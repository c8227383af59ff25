using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Common;
using XFrame.Util;

namespace Xilium.CefGlue.Demo.Prints
{
    /// <summary>
    /// 样式编辑：新增或修改打印样式的名称和模板
    /// </summary>
    public class StyleEdit : Form
    {
        private readonly TextBox txtName = new TextBox { Location = new System.Drawing.Point(80, 12), Width = 400 };
        private readonly TextBox txtTemplate = new TextBox { Location = new System.Drawing.Point(12, 42), Size = new System.Drawing.Size(560, 330), Multiline = true, ScrollBars = ScrollBars.Both, AcceptsReturn = true, WordWrap = false };

        public string BillId { get; set; }
        public string BillType { get; set; }
        public string RdlcId { get; set; }
        public int IsView { get; set; }
        public string ParameterId { get; set; }
        public string ParamsIsEncrypted { get; set; }
        /// <summary>
        /// add 新增 / edit 修改
        /// </summary>
        public string Action { get; set; }

        public StyleEdit()
        {
            Text = "样式编辑";
            Name = "StyleEdit";
            ClientSize = new System.Drawing.Size(584, 416);
            StartPosition = FormStartPosition.CenterParent;
            var btnSave = new Button { Text = "保存", Location = new System.Drawing.Point(416, 381) };
            var btnCancel = new Button { Text = "取消", Location = new System.Drawing.Point(497, 381), DialogResult = DialogResult.Cancel };
            btnSave.Click += btnSave_Click;
            Controls.AddRange(new Control[] { new Label { Text = "样式名称", Location = new System.Drawing.Point(12, 15), AutoSize = true }, txtName, txtTemplate, btnSave, btnCancel });
            CancelButton = btnCancel;
            Load += StyleEdit_Load;
        }

        private void StyleEdit_Load(object sender, EventArgs e)
        {
            if ("1".Equals(ParamsIsEncrypted))
            {
                Security security = new Security();
                BillType = security.DecryptQueryString(BillType);
                BillId = security.DecryptQueryString(BillId);
            }
            if (!"edit".Equals(Action, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }
            var response = new BLLPrint().GetPrintStyle(RdlcId);
            DataTable style = response.GetResultItemValue("report_style") as DataTable;
            if (response.State < 1 || style == null || style.Rows.Count == 0)
            {
                MessageBox.Show("读取样式失败！" + response.Message);
                Close();
                return;
            }
            txtName.Text = _c.IfNull(style.Rows[0]["reportname"]);
            txtTemplate.Text = Encoding.UTF8.GetString((byte[])style.Rows[0]["reports"]).Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtName.Text.Trim()))
            {
                MessageBox.Show("样式名称不能为空！");
                return;
            }
            var result = new BLLBarCode().PrintStyleOperation(Action, BillType, "", RdlcId, txtName.Text, Guid.NewGuid().ToString(),
                Encoding.UTF8.GetBytes(txtTemplate.Text.Replace("\r\n", "\n")), 0, IsView.ToString());
            MessageBox.Show(result.Message);
            if (result.State > 0)
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
