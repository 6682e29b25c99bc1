extern alias ict;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ict::ICT_Config;

namespace Tests.IctConfig
{
    public class MainWindowTests
    {
        static readonly Assembly Program = typeof(Global).Assembly;

        static Thread Start()
        {
            var main = Program.GetType("ICT_Config.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            var thread = new Thread(() => main.Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        static Form WaitFor(Func<Form, bool> match)
        {
            for (int i = 0; i < 200; i++)
            {
                Form form = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(match);
                if (form != null) return form;
                Thread.Sleep(50);
            }
            return null;
        }

        // Program.Main, the README's start, opens MainForm as frmMain; a second start while it
        // runs says so and opens no second window.
        [Fact]
        public void TheMainWindowOpensOnce()
        {
            Type mainForm = Program.GetType("MainForm");
            Thread first = Start();
            Form window = WaitFor(f => f.GetType() == mainForm);
            Assert.NotNull(window);
            Assert.StartsWith("ICT CONFIGURATION TOOL ", window.Text);
            Assert.Equal(10, ((TabControl)mainForm.GetField("MainTabs").GetValue(window)).TabPages.Count);

            // A control of the first window's thread, to end that thread's message loop below.
            Control firstThread = (Control)window.Invoke(new Func<Control>(() => { var c = new Control(); c.CreateControl(); return c; }));
            Thread second = Start();
            Form message = WaitFor(f => f.Text == "Program already running");
            Assert.NotNull(message);
            Assert.Single(Application.OpenForms.Cast<Form>().Where(f => f.GetType() == mainForm));
            // The first window and its loop end on their own thread before the second start's
            // Application.Exit, which would otherwise close the window from the other thread.
            // Rarely, Mono's X11 driver leaves one of the two loops hanging at this teardown:
            // the joins are bounded and the threads are background threads.
            window.Invoke(new Action(window.Close));
            firstThread.BeginInvoke(new Action(() => { firstThread.Dispose(); Application.ExitThread(); }));
            first.Join(10000);
            message.Invoke(new Action(message.Close));
            second.Join(10000);
        }
    }
}
