using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace ExcelAddIn1 {
    /// <summary>
    /// Analyze Cell's window: the WPF view of the parsed formula (a Visual) beside the parse tree.
    /// </summary>
    public class Visualizer : Form {
        internal ElementHost elementHost1;
        internal TreeView treeView1;

        public Visualizer() {
            Text = "Excel Visualizer";
            Width = 900;
            Height = 500;
            treeView1 = new TreeView { Dock = DockStyle.Right, Width = 350 };
            elementHost1 = new ElementHost { Dock = DockStyle.Fill, Child = new Visual() };
            Controls.Add(elementHost1);
            Controls.Add(treeView1);
            // Closing the window discards it, so the next Analyze Cell opens a new one.
            FormClosed += (sender, e) => ExcelRibbon.visactive = false;
        }
    }
}
