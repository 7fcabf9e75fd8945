using System;
using System.Windows.Forms;

namespace SourceGen
{
    /// <summary>
    /// The generation window, shown without blocking: a status text and progress bar that the
    /// generators update, over a read-only box that shows the generated code.
    /// </summary>
    public class Generation : Form
    {
        static Generation window;
        readonly Label status = new Label { Dock = DockStyle.Top };
        readonly ProgressBar progress = new ProgressBar { Dock = DockStyle.Top };
        readonly TextBox code = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };

        Generation()
        {
            Text = "Generation";
            Controls.Add(code);
            Controls.Add(progress);
            Controls.Add(status);
        }

        /// <summary>
        /// The open window, opened when there is none or it was closed.
        /// </summary>
        static Generation Window
        {
            get
            {
                if (window == null || window.IsDisposed)
                {
                    window = new Generation();
                    window.Show();
                }
                return window;
            }
        }

        /// <summary>
        /// Shows the status text and the progress, 0 to 100.
        /// </summary>
        public static void SetProgress(string text, int percent)
        {
            Window.status.Text = text;
            Window.progress.Value = percent;
            Window.Refresh();
        }

        public static void ShowCode(string text)
        {
            Window.code.Text = text.Replace("\n", Environment.NewLine);
            Window.Activate();
        }
    }
}
