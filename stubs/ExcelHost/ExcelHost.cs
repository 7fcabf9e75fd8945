// Stands in for Excel as the add-in's host: opens a workbook (an .xlsx, or a new book) in the
// Excel stand-in, starts the add-in, has it create its ribbon, raises Load and WorkbookOpen, and
// shows the ribbon tab's controls as buttons above the active sheet as a grid.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost {
    static class Program {
        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            Excel.Application excel = new Excel.Application();
            RibbonBase ribbon = new ExcelAddIn1.ThisAddIn(excel).Start()[0];
            ribbon.OnLoad();
            excel.Open(args.Length > 0 ? args[0] : null);
            Application.Run(new HostWindow(excel, ribbon));
        }
    }

    class HostWindow : Form {
        /// <summary>
        /// Only rows 1 to 30 and columns A to L are shown, unlike Excel, which shows a whole
        /// scrolling sheet.
        /// </summary>
        const int Rows = 30, Columns = 12;
        readonly Excel.Application excel;
        /// <summary>
        /// Cells cannot be typed into here, unlike Excel; only clicks to select a cell reach the
        /// workbook.
        /// </summary>
        readonly DataGridView grid = new DataGridView {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, ColumnCount = Columns, RowCount = Rows,
            SelectionMode = DataGridViewSelectionMode.CellSelect, MultiSelect = false
        };
        readonly Label status = new Label { Dock = DockStyle.Top, Height = 22 };
        readonly FlowLayoutPanel tab = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 70 };

        public HostWindow(Excel.Application excel, RibbonBase ribbon) {
            this.excel = excel;
            Text = "ExcelHost";
            Width = 1100;
            Height = 700;
            foreach (RibbonTab ribbonTab in ribbon.Tabs)
                foreach (RibbonGroup group in ribbonTab.Groups)
                    AddGroup(group);
            for (int c = 0; c < Columns; c++)
                grid.Columns[c].HeaderText = ((char)('A' + c)).ToString();
            for (int r = 0; r < Rows; r++)
                grid.Rows[r].HeaderCell.Value = (r + 1).ToString();
            grid.CellClick += (s, e) => {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    Do(() => excel.ActiveSheet.Cells[e.RowIndex + 1, e.ColumnIndex + 1].Select());
            };
            grid.CellPainting += PaintBorder;
            Controls.Add(grid);
            Controls.Add(status);
            Controls.Add(tab);
            ShowSheet();
        }

        /// <summary>The group's label, then each visible control as a button.</summary>
        void AddGroup(RibbonGroup group) {
            tab.Controls.Add(new Label { Text = group.Label + ":", AutoSize = true, Font = new Font(Font, FontStyle.Bold), Margin = new Padding(12, 8, 0, 0) });
            foreach (RibbonComponent item in group.Items) {
                RibbonButton button = item as RibbonButton;
                if (button == null || !button.Visible)
                    continue;
                CheckBox control = new CheckBox { Text = button.Label, Appearance = Appearance.Button, AutoCheck = false, AutoSize = true, Tag = button };
                control.Click += (s, e) => Do(button.PerformClick);
                tab.Controls.Add(control);
            }
        }

        /// <summary>Runs what the user asked for, then shows the state it left.</summary>
        void Do(Action action) {
            try {
                action();
                ShowSheet();
            } catch (Exception ex) {
                status.Text = "Error: " + ex.Message;
            }
        }

        void ShowSheet() {
            Excel.Worksheet sheet = excel.ActiveSheet;
            for (int r = 0; r < Rows; r++)
                for (int c = 0; c < Columns; c++)
                    grid[c, r].Value = sheet.Cells[r + 1, c + 1].Text;
            Excel.Range active = excel.ActiveCell;
            grid.CurrentCell = grid[active.Column - 1, active.Row - 1];
            status.Text = sheet.Name + "!" + active.get_Address(null, null, Excel.XlReferenceStyle.xlA1, null, null) + "   " + active.Formula
                + "   VBA: " + excel.ActiveWorkbook.VBProject.VBComponents.Cast<Microsoft.Vbe.Interop.VBComponent>().Sum(m => m.CodeModule.CountOfLines) + " lines";
            foreach (CheckBox control in tab.Controls.OfType<CheckBox>())
                control.Checked = (control.Tag as RibbonToggleButton)?.Checked ?? false;
            grid.Invalidate();
        }

        void PaintBorder(object sender, DataGridViewCellPaintingEventArgs e) {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            Excel.Borders borders = excel.ActiveSheet.Cells[e.RowIndex + 1, e.ColumnIndex + 1].Borders;
            if (borders.LineStyle == Excel.XlLineStyle.xlLineStyleNone)
                return;
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            // Any border is drawn as one 3-pixel rectangle in the border colour, whatever its
            // style or edges, unlike Excel, which draws each edge in its own line style.
            using (Pen pen = new Pen(ColorTranslator.FromOle(borders.Color), 3))
                e.Graphics.DrawRectangle(pen, e.CellBounds.X + 1, e.CellBounds.Y + 1, e.CellBounds.Width - 3, e.CellBounds.Height - 3);
            e.Handled = true;
        }
    }
}
