using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests.LegendOperatorMode
{
    // Runs a test's windows on a thread of their own and answers the modal windows that open meanwhile.
    sealed class Ui : IDisposable
    {
        public readonly List<string> Messages = new List<string>();   // texts of the message boxes shown
        public readonly List<string> Forms = new List<string>();      // names of the other modal forms shown
        public DialogResult Answer = DialogResult.OK;                 // how message boxes are answered
        public Action<Form> OnForm = f => f.Close();                  // how other modal forms are answered
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 30 };
        readonly HashSet<Form> seen = new HashSet<Form>();

        Ui()
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToList())
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        Messages.Add((string)Field(f, "msgbox_text"));
                        f.DialogResult = Answer;
                    }
                    else
                    {
                        Forms.Add(f.Name);
                        f.BeginInvoke((Action)(() => OnForm(f)));   // outside the tick, so that it may open boxes itself
                    }
                }
            };
            timer.Start();
        }

        public void Dispose() => timer.Dispose();

        // Runs body on an STA thread with a Ui of its own and rethrows what it throws.
        public static void Run(Action<Ui> body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                using (var ui = new Ui())
                    try { body(ui); } catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(3)))
                throw new TimeoutException("the windows of the test hang");
            if (error != null)
                throw new Exception(error.Message, error);
        }

        // Lets queued window messages and timers run for a while.
        public static void Pump(int ms = 100)
        {
            for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(5))
                Application.DoEvents();
        }

        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static object Field(object o, string name) => FieldOf(o.GetType(), name).GetValue(o);

        static FieldInfo FieldOf(Type t, string name) => t.GetField(name, Any) ?? FieldOf(t.BaseType, name);

        public static T Control<T>(object form, string name) => (T)Field(form, name);

        // Calls a handler or other method of the program's classes by name.
        public static object Call(object o, string name, params object[] args)
        {
            try { return o.GetType().GetMethod(name, Any).Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static void Key(Form form, Keys key, string handler) => Call(form, handler, form, new KeyEventArgs(key));
    }
}
