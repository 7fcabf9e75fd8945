using System;
using System.Collections.Generic;

namespace CellControls
{
    /// <summary>
    /// The list of known cells; each sheet and address pair is held once, case ignored.
    /// </summary>
    public class CellDefs
    {
        public List<Cell> Cells = new List<Cell>();

        public Cell GetCell(Microsoft.Office.Interop.Excel.Range aCell)
        {
            // Checks to see if the cell reference already exsists.
            // returns a reference to that cell if found.
            foreach (Cell aCL in this.Cells)
            {
                // Matches on sheet name and absolute A1 address, both compared without case.
                if (aCell.Worksheet.Name.ToLower() == aCL.Worksheet.ToLower() && aCell.get_Address(System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, System.Reflection.Missing.Value, System.Reflection.Missing.Value).ToLower() == aCL.Ref.ToLower())
                {
                    return aCL;
                }
            }
            return null;
        }
        public bool RefExists(Microsoft.Office.Interop.Excel.Range aCell)
        {
            // checks to see if the cell reference already exsists.
            return (GetCell(aCell) != null);
        }
        /// <summary>
        /// Returns the cell already held where one exists, so callers should use the returned cell,
        /// not the one they passed in.
        /// </summary>
        public Cell AddCell(Cell aCell)
        {
            // checks to see if the cell already exsists.
            // If so: it returns that cell.
            // Otherwise: it adds that cell.
            foreach (Cell aCL in this.Cells)
            {
                // Compares the stored Ref strings, so both cells need to have Ref built the same
                // way for a match.
                if (aCell.Ref.ToLower() == aCL.Ref.ToLower() && aCell.Worksheet.ToLower() == aCL.Worksheet.ToLower())
                {
                    return aCL;
                }
            }
            this.Cells.Add(aCell);
            return aCell;
        }
       
    }
}
