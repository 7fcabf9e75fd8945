/*
 * Rebuilds one cell definition from a saved case. The Ws and Ref items give its address as
 * Sheet!Ref and Type gives its kind. A function cell also takes its Formula and one Argument per
 * case under Arguments. The case's own name and the Sym, Desc and Unit items fill the common
 * properties.
 */
using System;
using Microsoft.Office.Interop.Excel;
using CellControls;
using XMSTools;

namespace ExcelAddIn1
{
    public static partial class XMLizer
    {
        /// <summary>
        /// Rebuilds one cell from what ScanCell wrote.
        /// </summary>
        private static Cell ReadCell(TUCase aCase, Workbook book, CellDefs CD)
        {
            Cell cell = new Cell(aCase.GetItem("Ws").GetStr() + "!" + aCase.GetItem("Ref").GetStr(), book);
            // Type is stored as the enum's integer value written as text.
            cell.Type = (CellType)Convert.ToInt32(aCase.GetItem("Type").GetStr());
            if (cell.Type == CellType.Fun)
            {
                cell.CreateFunction(book, CD);
                FunProps funprops = (FunProps)cell.Props;
                funprops.Formula = aCase.GetItem("Formula").GetStr();
                foreach (TUCase cargs in aCase.GetCase("Arguments").Cases)
                    funprops.Arguments.Add(new Argument { Name = cargs.GetItem("Name").GetStr(), Reference = cargs.GetItem("Ref").GetStr() });
            }
            cell.Props.Name = aCase.Name;
            cell.Props.Symbol = aCase.GetItem("Sym").GetStr();
            cell.Props.Desc = aCase.GetItem("Desc").GetStr();
            cell.Props.Unit = aCase.GetItem("Unit").GetStr();
            return cell;
        }
    }
}
