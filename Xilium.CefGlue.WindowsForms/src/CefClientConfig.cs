namespace Xilium.CefGlue.WindowsForms
{
    /// <summary>
    /// Represents clients configuration for <see cref="CefWebBrowser"/>
    /// </summary>
    public class CefClientConfig
    {
        /// <summary>
        /// When true, the browser is meant to show no context menu; the name is used as spelled.
        /// </summary>
        public bool DiableContextMenu { get; set; }
    }
}
