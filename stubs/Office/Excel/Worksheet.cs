// Stands in for Excel's Worksheet: its name, its cells (each keeping the formula and value it was
// given), ranges by address or by row and column, and the sheet's selection.
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public class Worksheet
    {
        readonly Dictionary<(int, int), CellData> cells = new Dictionary<(int, int), CellData>();

        internal Workbook Parent { get; }
        public string Name { get; set; }
        public Range Cells { get; }
        internal Range Selection;

        internal Worksheet(Workbook parent, string name)
        {
            Parent = parent;
            Name = name;
            Cells = new Range(this, 1, 1, 1, 1);
            Selection = Cells;
        }

        internal CellData Cell(int row, int column)
        {
            CellData data;
            if (!cells.TryGetValue((row, column), out data))
                cells[(row, column)] = data = new CellData();
            return data;
        }

        /// <summary>
        /// Takes an A1 address such as "B3", "$B$3" or "B1:C4", or two corner addresses.
        /// </summary>
        public Range get_Range(object Cell1, object Cell2 = null)
        {
            string[] corners = ((string)Cell1).Replace("$", "").ToUpperInvariant().Split(':');
            if (Cell2 is string)
                corners = new[] { corners[0], ((string)Cell2).Replace("$", "").ToUpperInvariant() };
            int row1, col1, row2, col2;
            Range.Parse(corners[0], out row1, out col1);
            Range.Parse(corners[corners.Length - 1], out row2, out col2);
            return new Range(this, row1, col1, row2, col2);
        }

        public void Select()
        {
            Parent.ActiveSheet = this;
        }

        /// <summary>
        /// There is no formula engine: cells keep the values they were given.
        /// </summary>
        public void Calculate()
        {
        }
    }

    internal class CellData
    {
        public string Formula;
        public object Value;
        public readonly Borders Borders = new Borders();
    }
}
