namespace Xilium.CefGlue.WindowsForms
{
}
