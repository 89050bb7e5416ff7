/*
 * Extension helpers that run an action on a control's UI thread and raise a parameterless event
 * without a null check at the call site.
 */
using System;
using System.Windows.Forms;

namespace Reader.Helpers
{
    public static class SafeInvoker
    {
        public static void SafeInvoke(this Control ctrl, Action cmd)
        {
            // Off the UI thread, BeginInvoke queues cmd and returns without waiting; on the UI
            // thread cmd runs immediately and synchronously.
            if (ctrl.InvokeRequired)
                ctrl.BeginInvoke(cmd);
            else
                cmd();
        }

        public static void RaiseEvent(this object sender, EventHandler evnt)
        {
            EventHandler handler = evnt;
            // A null handler means nothing is subscribed, so nothing happens.
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }
    }
}
