using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace SampleForBulkImport.Tests
{
    // A message box seen on screen (Mono shows MessageBox as a Form of type MessageBox+MessageBoxForm),
    // or the dialog of an exception unhandled on a UI thread (Text "Unhandled: " + the exception).
    public sealed class Box
    {
        internal Form Form;
        public string Text;
        public string Caption;
        public override string ToString() => Caption + ": " + Text;
    }

    // The form created as Program.Main does (new FinacleImport()) and shown on the UI thread; all waits throw TimeoutException.
    public sealed class FormDriver : IDisposable
    {
        static readonly Type BoxType = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);
        // One UI thread with one message loop for the whole run: Mono posts every BackgroundWorker
        // completion to the thread that first made a WindowsFormsSynchronizationContext.
        static Control ui; // marshals calls onto that thread

        static FormDriver()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var ready = new ManualResetEventSlim();
            Control control = null;
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
            ui = control;
        }

        public FinacleImport Form { get; private set; }

        // Creates the form and shows it (its Load sets the title).
        public FormDriver(int seconds = 60)
        {
            var start = ui.BeginInvoke(new Action(() =>
            {
                Form = new FinacleImport();
                Form.Show();
            }));
            if (!start.AsyncWaitHandle.WaitOne(seconds * 1000))
                throw new TimeoutException("Form not shown; open box: " + FindBox());
            End(start);
        }

        // Runs code on the UI thread (a modal box open there still lets it run).
        public T Invoke<T>(Func<T> func, int seconds = 300)
        {
            var r = ui.BeginInvoke(func);
            if (!r.AsyncWaitHandle.WaitOne(seconds * 1000))
                throw new TimeoutException("UI thread busy");
            return (T)End(r);
        }

        static object End(IAsyncResult r)
        {
            try { return ui.EndInvoke(r); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        public void Invoke(Action action, int seconds = 300) => Invoke(() => { action(); return true; }, seconds);

        // A private field of the form by name, e.g. Get<RadioButton>("rbtnSalary"), Get<ComboBox>("cmbMonth").
        public T Get<T>(string name) =>
            (T)typeof(FinacleImport).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

        // Checks a radio button (rbtnInterestPayment, rdbtnOtherThanTermDeposit, rbtnInterestPaymentNonTDS, rdbF15G, rdbF15H, rbtnSalary, rbtnSalaryDetail).
        public void Choose(string radio) => Invoke(() => Get<RadioButton>(radio).Checked = true);

        // Sets the month/quarter combo (cmbMonth) or year combo (cmbFinYear) to an index.
        public void Select(string combo, int index) => Invoke(() => Get<ComboBox>(combo).SelectedIndex = index);

        // Puts a path into the file text box.
        public void SetPath(string path) => Invoke(() => Get<TextBox>("txtPath").Text = path);

        // Clicks Import Data, then waits until the worker is idle or a message box is open; returns that box or null.
        // An exception thrown by the click handler is thrown here.
        public Box ClickImport(int seconds = 300)
        {
            var click = ui.BeginInvoke(new Action(() => Get<Button>("btnLoad").PerformClick()));
            var box = WaitIdle(seconds);
            if (click.IsCompleted)
                End(click); // throws what the click handler threw
            return box;
        }

        // Waits until the worker is idle or a message box is open; returns that box or null.
        public Box WaitIdle(int seconds = 300)
        {
            var worker = Get<BackgroundWorker>("bgwImport");
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var box = FindBox();
                if (box != null)
                    return box;
                if (Invoke(() => !worker.IsBusy, seconds))
                    return FindBox();
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Worker still busy");
                Thread.Sleep(100);
            }
        }

        // Waits for a message box; null if none appeared within the time.
        public Box WaitBox(int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            for (Box box; ; Thread.Sleep(100))
                if ((box = FindBox()) != null || DateTime.UtcNow > end)
                    return box;
        }

        // Waits for a message box, closes it with the button that gives the result (OK, Yes, No) and returns it.
        public Box Answer(DialogResult button = DialogResult.OK, int seconds = 10)
        {
            var box = WaitBox(seconds) ?? throw new TimeoutException("No message box");
            Close(box, button);
            return box;
        }

        // Closes the box as its button giving the result (OK, Yes, No...) would, and waits until it is gone.
        public void Close(Box box, DialogResult button = DialogResult.OK)
        {
            var buttons = box.Form is ThreadExceptionDialog ? "IgnoreAbort"
                : BoxType.GetField("msgbox_buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box.Form).ToString();
            if (!buttons.Contains(button.ToString()))
                throw new ArgumentException(box + " has no " + button + " button");
            box.Form.Invoke(new Action(() => box.Form.DialogResult = button));
            // Mono disables the other forms while a box is up and enables them again once it has ended.
            for (var end = DateTime.UtcNow.AddSeconds(10); OpenForms().Contains(box.Form) || !Form.Enabled && FindBox() == null; Thread.Sleep(50))
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Box not closed: " + box);
        }

        // The open message box, if any.
        public static Box FindBox()
        {
            var form = OpenForms().FirstOrDefault(f => (f.GetType() == BoxType || f is ThreadExceptionDialog) && f.IsHandleCreated && f.Visible && !f.IsDisposed);
            if (form == null)
                return null;
            var text = form is ThreadExceptionDialog ? "Unhandled: " + typeof(ThreadExceptionDialog).GetField("e", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)
                : (string)BoxType.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            return new Box { Form = form, Text = text, Caption = (string)form.Invoke(new Func<string>(() => form.Text)) };
        }

        static Form[] OpenForms()
        {
            for (int i = 0; ; i++)
                try
                {
                    lock (Application.OpenForms)
                        return Application.OpenForms.Cast<Form>().ToArray();
                }
                catch (InvalidOperationException) when (i < 20) { Thread.Sleep(10); }
        }

        // Closes any open boxes and the form.
        public void Dispose()
        {
            for (Box box; (box = FindBox()) != null;)
                box.Form.Invoke(new Action(box.Form.Close));
            Invoke(() => { Form.Close(); Form.Dispose(); }, 30);
        }
    }
}
