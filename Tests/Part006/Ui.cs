using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Tests.Part006
{
    // Test helper: calls the program's private handlers and answers the windows they open, in order.
    sealed class Answers : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 100 };
        readonly Queue<Action<Form>> answers;
        readonly HashSet<Form> known;
        readonly Dictionary<Form, DateTime> answered = new Dictionary<Form, DateTime>();

        // "Type:title" of each window that opened.
        public readonly List<string> Seen = new List<string>();

        public Answers(params Action<Form>[] answers)
        {
            this.answers = new Queue<Action<Form>>(answers);
            known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.Visible && answered.ContainsKey(form) && (DateTime.Now - answered[form]).TotalSeconds > 3)
                    {
                        // An answer that got lost (the window still stands): close it as OK would.
                        answered[form] = DateTime.Now;
                        form.BeginInvoke((Action)(() => Press("OK")(form)));
                    }
                    if (known.Contains(form) || !form.Visible)
                        continue;
                    answered[form] = DateTime.Now;
                    known.Add(form);
                    Seen.Add(form.GetType().Name + ":" + form.Text);
                    var answer = this.answers.Count > 0 ? this.answers.Dequeue() : Press("OK");
                    // Answered after this tick, so that a window the answer opens is seen by the next one.
                    form.BeginInvoke((Action)(() => answer(form)));
                }
            };
            timer.Start();
        }

        // Clicks the window's button with this text (a message box's too).
        public static Action<Form> Press(string text)
        {
            // Buttons with a hidden text or none: OK and Cancel are the window's accept and cancel buttons.
            return form =>
            {
                var button = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text || b.Name == text)
                    ?? (text == "OK" ? form.AcceptButton : text == "Cancel" ? form.CancelButton : null) as Button;
                if (button != null)
                    button.PerformClick();
                else
                    form.DialogResult = text == "OK" ? DialogResult.OK : DialogResult.Cancel;
            };
        }

        // Does something to the window first, then clicks its button.
        public static Action<Form> Then(Action<Form> act, string text)
        {
            return form => { act(form); Press(text)(form); };
        }

        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }

    static class Ui
    {
        public static object Call(object target, string method, params object[] args)
        {
            var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == method && x.GetParameters().Length == args.Length);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        // A handler called as its menu item, button or link does.
        public static void Click(object target, string handler)
        {
            Call(target, handler, null, EventArgs.Empty);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        // The main window, shown, with its settings folder in a fresh temporary folder; the start-up
        // probe gets a port name that is not there, so no port of the machine is opened.
        public static MainForm Open(string port = "/dev/ttyUSB-none")
        {
            AppState.SettingsFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "006-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(AppState.SettingsFolder);
            AppState.PortName = port;
            // What an earlier test left in the program's static state.
            if (AppState.Device != null && AppState.Device.IsOpen)
                AppState.Device.Close();
            AppState.SourceIndex = 0;
            AppState.OptionChecked = AppState.AutoListen = false;
            AppState.FirmwareVersion = -1;
            AppState.RowChecks = Enumerable.Repeat(true, AppState.MaxChannels).ToArray();
            var form = new MainForm();
            form.Show();
            Application.DoEvents();
            Listening(form);
            return form;
        }

        // Waits for the pipe listener's first pipe, which the window's close (StopPipeServer) needs.
        public static void Listening(MainForm form)
        {
            for (int wait = 0; wait < 500 && Field<System.IO.Pipes.NamedPipeServerStream>(form, "pipeServer") == null; wait++)
                System.Threading.Thread.Sleep(10);
        }

        public static DataGridView Grid(MainForm form)
        {
            return Field<DataGridView>(form, "dataGrid");
        }
    }
}
