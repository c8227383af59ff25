/*
 * Shows the stored call recordings one page at a time in a grid, with a Play and a Stop button on
 * each row. Loading the form and each page change both call DatasBind, which takes the total and
 * one page from CCBll. Play stores the clicked row's path in CurrentSoundid, and both Stop and
 * closing the form act on that stored path.
 */
using System;
using System.Data;
using System.Windows.Forms;
using XFrame.Util;
using System.IO;
using Xilium.CefGlue.Demo.Prints;
using Xilium.CefGlue.Common;
using Xilium.CefGlue.Demo.CC301;

namespace Xilium.CefGlue.Demo.CC301
{
    public partial class SoundList : Form
    {
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public SoundList()
        {
            InitializeComponent();
            // With AutoGenerateColumns off, the grid keeps only the seven designed columns, each
            // taking its field from the bound table by DataPropertyName.
            Dgvlist.CellContentClick += new DataGridViewCellEventHandler(Dgvlist_CellContentClick);
            Dgvlist.AutoGenerateColumns = false;
        }
        #endregion

        /// <summary>
        /// Path of the recording last started by Play; it stays null until Play is first clicked.
        /// </summary>
        private string currentSoundid;

        protected string CurrentSoundid
        {
            get
            {
                return currentSoundid;
            }
            set
            {
                currentSoundid = value;
            }
        }

        private void SoundList_Load(object sender, EventArgs e)
        {
            DatasBind();
        }

        private void Dgvlist_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Columns 0 to 4 are the text columns, so only the play (5) and stop (6) button
            // columns get past this check.
            if (e.ColumnIndex > 4)
            {
                // Reads the hidden soundid column by name, which holds the recording's file path
                // rather than an id.
                string soundpath = _c.IfNull(Dgvlist["soundid", e.RowIndex].Value);
                if (!string.IsNullOrEmpty(soundpath))
                {
                    if (File.Exists(soundpath.Trim()))
                    {
                        if (Dgvlist.Columns[e.ColumnIndex].Name == "play")
                        {
                            this.CurrentSoundid = soundpath.Trim();
                            CCHelper.sound_play(CurrentSoundid);
                        }
                        else if (Dgvlist.Columns[e.ColumnIndex].Name == "stop")
                        {
                            // The clicked row's file must still exist to get here, yet Stop acts
                            // on the last played path, not on this row's path.
                            CCHelper.sound_stop(CurrentSoundid);
                        }
                    }
                    else
                    {
                        MessageBox.Show("文件不存在，或已被删除或移动！");
                    }
                }
                else
                {
                    MessageBox.Show("找不到录音文件！");
                }
            }
        }

        private void DatasBind()
        {
            // The total is set first, then the pager is initialised, and only then are PageSize
            // and CurrentPage read to pick the page.
            Pager1.RecordCount = CCBll.GetCallCount();
            Pager1.InitPageInfo();
            DataTable dt = CCBll.GetCalls(Pager1.PageSize, Pager1.CurrentPage);
            Dgvlist.DataSource = dt;
        }

        private void SoundList_FormClosed(object sender, FormClosedEventArgs e)
        {
            CCHelper.sound_stop(this.CurrentSoundid);
        }

        private void winFormPager1_PageChanged(object sender, EventArgs e)
        {
            DatasBind();
        }
    }
}
