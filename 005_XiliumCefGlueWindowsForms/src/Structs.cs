namespace Xilium.CefGlue.WindowsForms
{}
