using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests.Support
{
    /// <summary>Drives the program's windows from a test: finds their controls and pumps their messages.</summary>
    public static class Forms
    {
        public static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>Pumps the window's messages until done() or the timeout.</summary>
        public static void WaitFor(Func<bool> done, int seconds = 60)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < until) { Application.DoEvents(); Thread.Sleep(50); }
            Assert.True(done(), "timed out");
        }
    }
}
