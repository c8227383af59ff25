// Plain stand-in for the report viewer (see StiReport.cs): shows a rendered report's pages as
// text. The Show* switches are kept as set; there are no toolbars for them to hide.
using System.Windows.Forms;

namespace Stimulsoft.Report.Viewer
{
    /// <summary>
    /// Shows a report's first rendered page as text in a read-only, unwrapped text box that fills
    /// the control; only FirstPage sets that text, so it must be called after Render and after
    /// Report is set, and a null Report or unrendered pages empty the box.
    /// </summary>
    public class StiViewerControl : UserControl
    {
        private readonly TextBox _page = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both, WordWrap = false };

        public StiViewerControl() { Controls.Add(_page); }

        public StiReport Report { get; set; }

        /// <summary>Shows the report's first page.</summary>
        public void FirstPage()
        {
            _page.Text = Report == null || Report.RenderedPages == null || Report.RenderedPages.Count == 0 ? "" : Report.RenderedPages[0].Replace("\n", "\r\n").Replace("\r\r", "\r");
        }

        public bool ShowBookmarksPanel { get; set; }
        public bool ShowCloseButton { get; set; }
        public bool ShowComboBoxZoom { get; set; }
        public bool ShowContextMenu { get; set; }
        public bool ShowDotMatrixModeButton { get; set; }
        public bool ShowEditor { get; set; }
        public bool ShowFind { get; set; }
        public bool ShowFirstPage { get; set; }
        public bool ShowFullScreen { get; set; }
        public bool ShowHorScrollBar { get; set; }
        public bool ShowLastPage { get; set; }
        public bool ShowNextPage { get; set; }
        public bool ShowOpen { get; set; }
        public bool ShowPageControl { get; set; }
        public bool ShowPageDelete { get; set; }
        public bool ShowPageDesign { get; set; }
        public bool ShowPageNew { get; set; }
        public bool ShowPageSize { get; set; }
        public bool ShowPageViewMode { get; set; }
        public bool ShowPreviousPage { get; set; }
        public bool ShowSendEMail { get; set; }
        public bool ShowSendEMailDocumentFile { get; set; }
        public bool ShowSliderZoom { get; set; }
        public bool ShowStatusBar { get; set; }
        public bool ShowThumbsPanel { get; set; }
        public bool ShowViewModeContinuous { get; set; }
        public bool ShowViewModeMultiplePages { get; set; }
        public bool ShowViewModeSinglePage { get; set; }
        public bool ShowZoom { get; set; }
        public bool ShowZoomMultiplePages { get; set; }
        public bool ShowZoomOnePage { get; set; }
        public bool ShowZoomPageWidth { get; set; }
        public bool ShowZoomTwoPages { get; set; }
        public bool ThumbsPanelEnabled { get; set; }
    }
}
