using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace MeterView.Tests
{
    /// <summary>
    /// Answers every message box, and every dialog whose type is named, that opens while it lives:
    /// Prepare may fill the dialog first, then the button with the Answer result is clicked (or
    /// the window closed with it). Keeps each window's caption and texts.
    /// </summary>
    public sealed class DialogCloser : IDisposable
    {
        private readonly System.Threading.Timer timer;
        public readonly List<string> Dialogs;
        public DialogResult Answer;
        public Action<Form> Prepare = f => { };
        public readonly List<string> Seen = new List<string>();
        /// <summary>Forms answered and not hidden yet: a Close queued twice by a busy UI thread answers once.</summary>
        private readonly HashSet<Form> answered = new HashSet<Form>();

        public DialogCloser(DialogResult answer = DialogResult.OK, params string[] dialogs)
        {
            Answer = answer;
            Dialogs = new List<string>(dialogs);
            timer = new System.Threading.Timer(_ => CloseModal(), null, 100, 100);
        }

        private void CloseModal()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                string type = f.GetType().Name;
                if (!f.IsHandleCreated || !(type.Contains("MessageBox") || Dialogs.Contains(type))) continue;
                try
                {
                    f.BeginInvoke((Action)(() => Close(f)));
                }
                catch (InvalidOperationException) { }
            }
        }

        private void Close(Form f)
        {
            if (f.IsDisposed || !f.Visible || !answered.Add(f)) return;
            f.VisibleChanged += Hidden;
            lock (Seen) Seen.Add(f.Text + ": " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)
                .Concat(f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f)))));
            Prepare(f);
            Button button = Ui.All(f).OfType<Button>().FirstOrDefault(b => b.DialogResult == Answer);
            if (button != null)
            {
                button.PerformClick();
                return;
            }
            f.DialogResult = Answer;
            f.Close();
        }

        /// <summary>A form shown again, as frmSetup is, is answered again.</summary>
        private void Hidden(object sender, EventArgs e)
        {
            answered.Remove((Form)sender);
            ((Form)sender).VisibleChanged -= Hidden;
        }

        public bool Saw(string text)
        {
            lock (Seen) return Seen.Any(s => s.Contains(text));
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
