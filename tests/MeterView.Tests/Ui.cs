using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MeterView.Tests
{
    /// <summary>
    /// Helpers for code that runs inside the program's domain: the main window, the UI thread and
    /// the forms' private members.
    /// </summary>
    public static class Ui
    {
        public static DialogCloser Closer;

        public static frmSingle Main
        {
            get { return Application.OpenForms.OfType<frmSingle>().FirstOrDefault(); }
        }

        public static T On<F, T>(F form, Func<F, T> code) where F : Control
        {
            return (T)form.Invoke((Func<T>)(() => code(form)));
        }

        public static void On<F>(F form, Action<F> code) where F : Control
        {
            form.Invoke((Action)(() => code(form)));
        }

        /// <summary>Calls a form's private method on the UI thread.</summary>
        public static object Call(Control form, string method, params object[] args)
        {
            return form.Invoke((Func<object>)(() => form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args)));
        }

        /// <summary>Starts a form's private method on the UI thread without waiting (for one that opens a modal window).</summary>
        public static void Post(Control form, string method, params object[] args)
        {
            form.BeginInvoke((Action)(() => form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(form, args)));
        }

        public static T Get<T>(object o, string member)
        {
            Type t = o.GetType();
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            PropertyInfo p = t.GetProperty(member, all);
            return (T)(p != null ? p.GetValue(o) : t.GetField(member, all).GetValue(o));
        }

        /// <summary>Every control inside a control, at any depth.</summary>
        public static IEnumerable<Control> All(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in All(x)) yield return y;
            }
        }

        /// <summary>Types a path into Mono's file dialog (a CommonDialog.DialogForm) and presses Save or Open.</summary>
        public static void TypeFileName(Form dialog, string path)
        {
            All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            All(dialog).OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        }

        /// <summary>
        /// Waits until the condition holds. A condition that throws, as a read of a file that the
        /// program is writing at that moment does, is not met yet; a timeout carries the last error.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int ms = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            for (Exception last = null; ; Thread.Sleep(100))
            {
                try
                {
                    if (condition()) return;
                }
                catch (Exception e)
                {
                    last = e;
                }
                if (watch.ElapsedMilliseconds > ms) throw new TimeoutException("condition not met in " + ms + " ms; open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " " + f.Text)), last);
            }
        }

        /// <summary>Reads (or rewrites) a file that the program may be writing at that moment, trying again as WaitFor does.</summary>
        public static T Retry<T>(Func<T> io, int ms = 5000)
        {
            T result = default(T);
            WaitFor(() => { result = io(); return true; }, ms);
            return result;
        }
    }
}
