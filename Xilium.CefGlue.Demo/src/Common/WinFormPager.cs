/*
 * Provides a first/previous/next/last pager bar with a page-number box and a summary label, and
 * reports the chosen page through PageChanged. InitPageInfo derives the page count, clamps the
 * current page and refreshes the box and label; both constructors and every InitPageInfo overload
 * end by calling it. Button clicks and Enter in the page box all go through RefreshData, which
 * stores the page and raises PageChanged, so the host can reload its data and call InitPageInfo
 * again.
 */
#region  导入命名空间

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Xilium.CefGlue.Common
{
    #region WinForm分页控件
    /// <summary>
    /// WinFormPager 的摘要说明。
    /// </summary>
    public class WinFormPager : System.Windows.Forms.UserControl
    {
       private PageChangedEventHandler PageChangedEvent;

        #region 用到的控件
        private System.Windows.Forms.Label lblPageInfo;
        private System.Windows.Forms.TextBox txtCurrentPage;

        /// <summary>
        /// These hold the page size, the derived page count, the record count and the 1-based
        /// current page. PageCount is recomputed only by InitPageInfo, so setting PageSize or
        /// RecordCount leaves it stale until that method runs.
        /// </summary>
        private int _pageSize;
        private int _pageCount;
        private int _recordCount;
        private int _currentPage;
        private System.Windows.Forms.Button btnFirst;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnLast;
        #endregion

        #region IDispose代码
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        #region IComponent 设计器生成的代码
        /// <summary>
        /// 设计器需要的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPageInfo = new System.Windows.Forms.Label();
            this.txtCurrentPage = new System.Windows.Forms.TextBox();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnFirst = new System.Windows.Forms.Button();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnLast = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPageInfo
            // 
            this.lblPageInfo.Location = new System.Drawing.Point(0, 4);
            this.lblPageInfo.Name = "lblPageInfo";
            this.lblPageInfo.Size = new System.Drawing.Size(264, 16);
            this.lblPageInfo.TabIndex = 0;
            this.lblPageInfo.Text = "共 {0} 条记录，每页 {1} 条，共 {2} 页";
            this.lblPageInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtCurrentPage
            // 
            this.txtCurrentPage.AutoSize = false;
            this.txtCurrentPage.Location = new System.Drawing.Point(336, 0);
            this.txtCurrentPage.Name = "txtCurrentPage";
            this.txtCurrentPage.Size = new System.Drawing.Size(25, 20);
            this.txtCurrentPage.TabIndex = 5;
            this.txtCurrentPage.Text = "1";
            this.txtCurrentPage.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.txtCurrentPage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCurrentPage_KeyDown);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(364, 0);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(30, 20);
            this.btnNext.TabIndex = 6;
            this.btnNext.Text = ">";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnFirst
            // 
            this.btnFirst.Location = new System.Drawing.Point(272, 0);
            this.btnFirst.Name = "btnFirst";
            this.btnFirst.Size = new System.Drawing.Size(30, 20);
            this.btnFirst.TabIndex = 7;
            this.btnFirst.Text = "|<";
            this.btnFirst.Click += new System.EventHandler(this.btnFirst_Click);
            // 
            // btnPrevious
            // 
            this.btnPrevious.Location = new System.Drawing.Point(304, 0);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(30, 20);
            this.btnPrevious.TabIndex = 8;
            this.btnPrevious.Text = "<";
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // btnLast
            // 
            this.btnLast.Location = new System.Drawing.Point(396, 0);
            this.btnLast.Name = "btnLast";
            this.btnLast.Size = new System.Drawing.Size(30, 20);
            this.btnLast.TabIndex = 9;
            this.btnLast.Text = ">|";
            this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
            // 
            // WinFormPager
            // 
            this.Controls.Add(this.btnLast);
            this.Controls.Add(this.btnPrevious);
            this.Controls.Add(this.btnFirst);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.txtCurrentPage);
            this.Controls.Add(this.lblPageInfo);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Name = "WinFormPager";
            this.Size = new System.Drawing.Size(432, 24);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Subscribing builds a combined delegate and publishes it with CompareExchange. If another
        /// thread replaced the field after it was read, the loop rereads it and retries, so
        /// concurrent subscriptions are not lost.
        /// </summary>
        public event PageChangedEventHandler PageChanged {
        add {
            PageChangedEventHandler f;
            PageChangedEventHandler n = this.PageChangedEvent;
            do {
                f = n;
                PageChangedEventHandler obj = (PageChangedEventHandler)Delegate.Combine(f, value);
                n = System.Threading.Interlocked.CompareExchange(ref PageChangedEvent, obj, f);
            } while (n != f);
        }
        // Removal works the same way as add: it builds the delegate without the handler and
        // retries until the exchange finds the value it started from.
        remove {
            PageChangedEventHandler f;
            PageChangedEventHandler n = this.PageChangedEvent;
            do {
                f = n;
                PageChangedEventHandler obj = (PageChangedEventHandler)Delegate.Remove(f, value);
                n = System.Threading.Interlocked.CompareExchange(ref PageChangedEvent, obj, f);
            } while (n != f);
        }
    }
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public WinFormPager()
        {
            //
            // 必需的设计器支持
            //
            InitializeComponent();

            // The defaults are 26 rows per page, no records and page 1, so InitPageInfo yields
            // zero pages and keeps the current page at 1.
            _pageSize = 26;
            _recordCount = 0;
            _currentPage = 1;

            InitPageInfo();
        }

        public WinFormPager(int recordCount, int pageSize)
        {

            InitializeComponent();

            _pageSize = pageSize;
            _recordCount = recordCount;
            _currentPage = 1;

            InitPageInfo();

        }

        /// <summary>
        /// 触发PageChanged事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPageChanged(EventArgs e)
        {
            // Nothing is raised when no handler is attached. The sender is always this pager.
            if (PageChangedEvent !=null)
                PageChangedEvent(this,e);
        }

        #region 属性

        public int PageSize{
        get{ return _pageSize;}
        set{ _pageSize = value;}
        }

        public int PageCount{
        get{return _pageCount;}
        }

        public int RecordCount{
        get{return _recordCount;}
        set{ _recordCount = value;}
        }

        public int CurrentPage{
        get{return _currentPage;}
        set{ _currentPage = value;}
        }

        #endregion

        /// <summary>
        /// 计算分页信息，重载
        /// </summary>
        /// <param name="recordCount"></param>
        /// <param name="pageSize"></param>
        public void InitPageInfo(int recordCount, int pageSize)
        {
            _recordCount = recordCount;
            _pageSize = pageSize;
            InitPageInfo();
        }

        public void InitPageInfo(int recordCount)
        {
            _recordCount = recordCount;
            InitPageInfo();
        }

        /// <summary>
        /// 计算分页信息
        /// </summary>
        public void InitPageInfo()
        {
            // A page size below 1 falls back to 10, which also keeps the modulo and division below
            // from dividing by zero. Negative record counts become 0.
            if( _pageSize <1)
                _pageSize = 10;

            if( _recordCount <0)
                _recordCount = 0;

            // This is ceiling division: 53 records at 26 per page gives 53/26 = 2 with remainder
            // 1, so 3 pages, while 52 records gives exactly 2.
            if( (_recordCount % _pageSize) == 0)
                _pageCount = _recordCount/_pageSize ;
            else
                _pageCount = _recordCount/_pageSize +1 ;

            // The current page is clamped into 1..pageCount. With zero records pageCount is 0, so
            // the page first drops to 0 and is then raised back to 1.
            if( _currentPage > _pageCount)
                _currentPage = _pageCount;
            if( _currentPage < 1)
                _currentPage = 1;

            txtCurrentPage.Text = _currentPage.ToString();

            lblPageInfo.Text = string.Format("共 {0} 条记录，每页 {1} 条，共 {2} 页",_recordCount,_pageSize,_pageCount);

        }

        /// <summary>
        /// The page is stored without clamping and without updating the page box or label, then
        /// PageChanged is raised.
        /// </summary>
        public void RefreshData(int page)
        {
            _currentPage = page;

            EventArgs e = new EventArgs();

            OnPageChanged(e);
        }

        #region 事件处理函数

        private void btnFirst_Click(object sender, System.EventArgs e)
        {
            RefreshData(1);
        }

        private void btnPrevious_Click(object sender, System.EventArgs e)
        {
            // On page 1 this still raises PageChanged with page 1 instead of doing nothing.
            if (_currentPage > 1)
                RefreshData(_currentPage - 1);
            else
                RefreshData(1);
        }

        private void btnNext_Click(object sender, System.EventArgs e)
        {
            // On or past the last page it re-sends the last page, or page 1 when there are no
            // pages, so the event never carries 0.
            if (_currentPage < _pageCount)
                RefreshData(_currentPage + 1);
            else
                if (_pageCount < 1)
                    RefreshData(1);
                else
                    RefreshData(_pageCount);

        }

        private void btnLast_Click(object sender, System.EventArgs e)
        {
            if (_pageCount > 0)
                RefreshData(_pageCount);
            else
                RefreshData(1);
        }

        private void txtCurrentPage_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only Enter commits the typed page; any other key just edits the text.
            if (e.KeyCode == Keys.Enter)
            {
                int currentPage = 0;
                try
                {
                    // The text is parsed as an Int16, so text that is not a number or falls
                    // outside -32768..32767 throws and becomes page 1. The result is then clamped
                    // to 1..pageCount, and with no pages it ends at 1.
                    currentPage = Convert.ToInt16(txtCurrentPage.Text);
                }
                catch (System.Exception )
                {
                    currentPage = 1;
                }

                if (currentPage > _pageCount)
                    currentPage = _pageCount;
                if (currentPage < 1)
                    currentPage = 1;
                RefreshData(currentPage);
            }
        }
        #endregion
    }
    #endregion
}
