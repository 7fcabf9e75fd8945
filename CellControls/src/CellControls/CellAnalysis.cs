using System;
using System.Windows.Forms;
using ExcelParser;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using ExcelAddIn1;


namespace CellControls
{
    /// <summary>
    /// CellAnalysis does all the main work of analysing cells in formulae to work out which ones are
    /// actually important.  It uses the Excel formula parser.
    /// 
    /// There are two main methods, one that checks whether a particular cell is used and the other
    /// that lists the cells used, resolved against the global cell definitions
    /// </summary>
    public partial class CellAnalysis
    {
        // Scan the abstract syntax tree for cells, and then when found check if they
        // are to important global cells of the required type.
        #region ScanForCell - Boolean check for a particular cell
        private static bool ScanForCell(Cell aCell, PNode aData, CellDefs global)
        {
            if (aData.token == ExcelParser.ExcelParser.PNCell)
            {
                // Found a cell
                try
                {
                    PCellNode aDataRef = (PCellNode)aData;
                    Cell globalCell = CheckGlobal(aDataRef.Cell, global, CellType.Var);
                    // Both the reference and the worksheet are compared case-insensitively,
                    // against the resolved global cell rather than the raw reference.
                    if (globalCell.Ref.ToLower() == aCell.Ref.ToLower() &&
                        globalCell.Worksheet.ToLower() == aCell.Worksheet.ToLower())
                    {
                        return true;
                    }
                }

                catch (Exception ex)
                {
                    // A failed cast or comparison is reported, and this node then counts as not
                    // matching, so the scan carries on.
                    MessageBox.Show("Invalid column" + ex.Message);
                }
            }
            else
            {
                foreach (PNode p in aData.Nodes)
                {
                    // The search stops at the first match in depth-first order.
                    if (ScanForCell(aCell, p, global))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region ScanForCells - List version
        /// <summary>
        /// Every cell is resolved through CheckGlobal before it is returned.
        /// </summary>
        private static List<Cell> ScanForCells(PNode aData, CellDefs global, Excel.Workbook book, Excel.Worksheet homesheet)
        {
            List<Cell> RetList = new List<Cell>();
            if (aData.token == ExcelParser.ExcelParser.PNCell)
            {
                // Found a cell
                PCellNode aDataRef = (PCellNode)aData;
                // A cell node is always cast to PCellNode here, and no exception is caught.
                Cell globalCell = CheckGlobal(aDataRef.Cell, global, CellType.Var);
                RetList.Add(globalCell);
                return RetList;
            }
            if (aData.token == ExcelParser.ExcelParser.PNCellRange)
            {
                // bit crude but this implements the usual form :  D2048:I2050 - two cells or a range with a :
                // simplest thing to do is to pick up the relevant text from the tree, even though the
                // tree can generally be trusted in this case - so I'm limiting this to 2d, rather
                // than chasing down the possibility of something like F8:B3:K3 !
                string OnlySheet = aData.Nodes[0].Nodes[0].text;
                if (OnlySheet == "") OnlySheet = homesheet.Name;
                int aTop = Convert.ToInt32(aData.Nodes[0].Nodes[2].text);
                int aBottom = Convert.ToInt32(aData.Nodes[1].Nodes[2].text);
                int aLeft = ExcelTools.getIndexFromColumn(aData.Nodes[0].Nodes[1].text);
                int aRight = ExcelTools.getIndexFromColumn(aData.Nodes[1].Nodes[1].text);
                // Reversed bounds (top above bottom, or left right of right) skip the loops, so
                // such a range adds nothing. D2048:I2050 gives rows 2048 to 2050 and six columns,
                // so 18 cells in row-major order.
                for (int row = aTop; row <= aBottom; ++row)
                    for (int column = aLeft; column <= aRight; ++column)
                    {
                        // The column index is passed as column - 1 to build the address, so the two
                        // ExcelTools calls are used with an offset of one.
                        string refAddress = ExcelTools.getColumnNameFromIndex(column - 1) + System.Convert.ToString(row);
                        // A cell is added only for a sheet whose name matches OnlySheet exactly.
                        // If no sheet matches, the range contributes no cells.
                        foreach (Excel.Worksheet sheet in book.Worksheets)
                        {
                            if (sheet.Name == OnlySheet)
                            {
                                Excel.Range cellRange = sheet.get_Range(refAddress, System.Type.Missing);
                                Cell globalCell = CheckGlobal(cellRange, global, CellType.Var);
                                RetList.Add(globalCell);
                            }
                        }
                    }
                return RetList;

            }
            else
            {
                foreach (PNode p in aData.Nodes)
                {
                    // Results are concatenated in tree order and duplicates are kept. A cell named
                    // twice appears twice.
                    RetList.AddRange(ScanForCells(p, global, book, homesheet));
                }
                return RetList;
            }
        }
        #endregion
    }

}
