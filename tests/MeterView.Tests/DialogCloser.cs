using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace MeterView.Tests
{
    /// <summary>
    /// Closes every modal window (message boxes, dialogs) that opens while it lives, answering with
    /// the given result, and keeps their captions and texts.
    /// </summary>
    public sealed class DialogCloser : IDisposable
    {
        private readonly System.Threading.Timer timer;
        private readonly DialogResult answer;
        public readonly List<string> Seen = new List<string>();

        public DialogCloser(DialogResult answer = DialogResult.OK)
        {
            this.answer = answer;
            timer = new System.Threading.Timer(_ => CloseModal(), null, 100, 100);
        }

        private void CloseModal()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Modal || !f.IsHandleCreated) continue;
                try
                {
                    f.BeginInvoke((Action)(() =>
                    {
                        if (f.IsDisposed || !f.Visible) return;
                        lock (Seen) Seen.Add(f.Text + ": " + string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)
                            .Concat(f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f)))));
                        f.DialogResult = answer;
                        f.Close();
                    }));
                }
                catch (InvalidOperationException) { }
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
