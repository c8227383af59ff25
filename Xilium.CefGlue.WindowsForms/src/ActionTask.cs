/*
 * Wraps a delegate as a CEF task whose Execute runs it once and then drops the reference.
 */
using System;

namespace Xilium.CefGlue.WindowsForms
{
    internal sealed class ActionTask : CefTask
    {
        public Action _action;

        public ActionTask(Action action)
        {
            _action = action;
        }

        protected override void Execute()
        {
            _action();
            _action = null;
        }
    }
}
