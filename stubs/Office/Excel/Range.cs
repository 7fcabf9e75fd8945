// Stands in for Excel's Range: a rectangle of cells on a sheet, with the first cell's address,
// formula, value, shown text and borders, selection, and enumeration of its cells.
using System;
using System.Collections;
using System.Globalization;

namespace Microsoft.Office.Interop.Excel
{
    public class Range : IEnumerable
    {
        readonly int lastRow, lastColumn;

        public Worksheet Worksheet { get; }
        public int Row { get; }
        public int Column { get; }

        internal Range(Worksheet sheet, int row, int column, int lastRow, int lastColumn)
        {
            if (row < 1 || column < 1)
                throw new ArgumentOutOfRangeException("row", "Rows and columns start at 1");
            Worksheet = sheet;
            Row = row;
            Column = column;
            this.lastRow = lastRow;
            this.lastColumn = lastColumn;
        }

        CellData Data { get { return Worksheet.Cell(Row, Column); } }

        public Range this[int row, int column]
        {
            get { return new Range(Worksheet, Row + row - 1, Column + column - 1, Row + row - 1, Column + column - 1); }
        }

        public object Value
        {
            get { return Data.Value; }
            set { Data.Value = value; Data.Formula = null; }
        }

        public object get_Value(object RangeValueDataType)
        {
            return Value;
        }

        /// <summary>
        /// A formula starting with "=" is kept as given and leaves the value alone; anything else
        /// is a constant, stored as a number when it reads as one.
        /// </summary>
        public string Formula
        {
            get { return Data.Formula ?? Text; }
            set
            {
                double number;
                if (value.StartsWith("="))
                    Data.Formula = value;
                else if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    Value = number;
                else
                    Value = value == "" ? null : value;
            }
        }

        public string Text
        {
            get
            {
                object v = Data.Value;
                if (v is bool)
                    return (bool)v ? "TRUE" : "FALSE";
                if (v is double)
                    return ((double)v).ToString("G15", CultureInfo.InvariantCulture);
                return v == null ? "" : v.ToString();
            }
        }

        /// <summary>
        /// The first cell's borders; callers mark a range cell by cell.
        /// </summary>
        public Borders Borders { get { return Data.Borders; } }

        /// <summary>
        /// The absolute A1 form, such as "$B$3" or "$B$1:$B$3".
        /// </summary>
        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
        {
            string first = "$" + ColumnName(Column) + "$" + Row;
            if (lastRow == Row && lastColumn == Column)
                return first;
            return first + ":$" + ColumnName(lastColumn) + "$" + lastRow;
        }

        /// <summary>
        /// Makes the range the sheet's selection, so its first cell is the active cell, and raises
        /// SheetSelectionChange when the selection moves.
        /// </summary>
        public void Select()
        {
            string before = Worksheet.Selection.get_Address(null, null, XlReferenceStyle.xlA1, null, null);
            Worksheet.Selection = this;
            if (before != get_Address(null, null, XlReferenceStyle.xlA1, null, null))
                Worksheet.Parent.Application?.SelectionChanged(Worksheet, this);
        }

        public IEnumerator GetEnumerator()
        {
            for (int r = Row; r <= lastRow; r++)
                for (int c = Column; c <= lastColumn; c++)
                    yield return new Range(Worksheet, r, c, r, c);
        }

        internal static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        internal static void Parse(string address, out int row, out int column)
        {
            int i = 0;
            column = 0;
            for (; i < address.Length && char.IsLetter(address[i]); i++)
                column = column * 26 + address[i] - 'A' + 1;
            row = int.Parse(address.Substring(i));
        }
    }

    public class Borders
    {
        public XlLineStyle LineStyle { get; set; } = XlLineStyle.xlLineStyleNone;
        public XlBorderWeight Weight { get; set; } = XlBorderWeight.xlThin;
        public int Color { get; set; }
    }

    public enum XlLineStyle { xlLineStyleNone, xlContinuous }
    public enum XlBorderWeight { xlThin, xlMedium }
    public enum XlReferenceStyle { xlA1 }
}
