/*
 * Shows each cell definition of CD as one row of a modal grid, built in the constructor from
 * CD.Cells in order, and on closing copies the four editable columns back into each definition's
 * Props by row index. Row i is written to CD.Cells[i], so rows can be neither added nor deleted,
 * and CD.Cells must keep its count and order while the dialog is open.
 */
using System;
using System.Windows.Forms;
using CellControls;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1 {
    /// <summary>
    /// The Objects dialog: every definition with its name, type, sheet, reference, description,
    /// unit and symbol; name, description, unit and symbol can be edited and are kept on closing.
    /// </summary>
    public class OBrowser : Form {
        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        readonly CellDefs CD;

        OBrowser(CellDefs CD) {
            this.CD = CD;
            Text = "Objects";
            Width = 800;
            foreach (string column in new[] { "Name", "Type", "Sheet", "Reference", "Description", "Unit", "Symbol" })
                grid.Columns.Add(column, column);
            // Columns 1 to 3 (Type, Sheet, Reference) are read-only; Name in column 0 stays
            // editable with the last three.
            for (int i = 1; i <= 3; i++)
                grid.Columns[i].ReadOnly = true;
            foreach (Cell cell in CD.Cells)
                grid.Rows.Add(cell.Name, cell.Type, cell.Worksheet, cell.Ref, cell.Props.Desc, cell.Props.Unit, cell.Props.Symbol);
            Controls.Add(grid);
            Controls.Add(new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK });
        }

        protected override void OnFormClosed(FormClosedEventArgs e) {
            // Commits a cell still being edited, so its typed text is in Value before the copy
            // below.
            grid.EndEdit();
            for (int i = 0; i < CD.Cells.Count; i++) {
                CellProps props = CD.Cells[i].Props;
                props.Name = Convert.ToString(grid[0, i].Value);
                props.Desc = Convert.ToString(grid[4, i].Value);
                props.Unit = Convert.ToString(grid[5, i].Value);
                props.Symbol = Convert.ToString(grid[6, i].Value);
            }
            base.OnFormClosed(e);
        }

        public static void ShowOBrowser(CellDefs CD, Excel.Workbook book) {
            using (OBrowser browser = new OBrowser(CD))
                browser.ShowDialog();
        }
    }
}
