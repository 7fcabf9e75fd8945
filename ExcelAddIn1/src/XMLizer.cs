/*
 * Turns a set of cell definitions into XML and rebuilds them from it, using TUCase as a tree of
 * named items and nested cases. CellsGetXML writes an Ident item and then, through ScanCD and
 * ScanCell, a Cells case with one case per defined cell, named after that cell. Each cell case
 * holds the cell's properties and, for function cells, the formula and argument list. CellsSetXML
 * parses the text and passes the first nested case to ReadCD, which turns each child case into a
 * cell through ReadCell. The Ident value is written but not read back here.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using CellControls;
using XMSTools;

namespace ExcelAddIn1
{
    public static partial class XMLizer
    {
        #region PRIVATE METHODS
        private static void ScanCell(Cell aCell, TUCase aCase) 
        {
            TUCase icase = aCase.AddCase(aCell.Name);
            icase.AddItem("Type").SetStr(Convert.ToString((int)aCell.Type));
            icase.AddItem("Ref").SetStr(aCell.Props.Ref);
            icase.AddItem("Sym").SetStr(aCell.Props.Symbol);
            icase.AddItem("Desc").SetStr(aCell.Props.Desc);
            icase.AddItem("Unit").SetStr(aCell.Props.Unit);
            icase.AddItem("Ws").SetStr(aCell.Props.Worksheet);
            // Type is written twice: as text under Type and as an integer under M.
            icase.AddItem("M").SetInt((int)aCell.Type);
            if (aCell.Type == CellType.Fun)
            {
                // This cast holds only because Fun cells carry FunProps.
                FunProps funprops = (FunProps)aCell.Props;
                icase.AddItem("Formula").SetStr(funprops.Formula);
                foreach (Argument ag in funprops.Arguments)
                {
                    TUCase cargs = new TUCase();
                    cargs.AddItem("Name").SetStr(ag.Name);
                    cargs.AddItem("Ref").SetStr(ag.Reference);
                    // Each argument becomes an unnamed case with Name and Ref items, added under
                    // the cell's Arguments case.
                    icase.GetCase("Arguments").AddCase(cargs);
                }
            }
        }

        private static void ScanCD(CellDefs aCD, TUCase aCase)
        {
            TUCase cellsCase = aCase.AddCase("Cells");
            // Cells whose Type is Undef are skipped, so they never appear in the document and are
            // not restored on reading.
            foreach (Cell cell in aCD.Cells) if (cell.Type != CellType.Undef) ScanCell(cell, cellsCase);
        }

        private static CellDefs ReadCD(TUCase aCase, Workbook book, CellDefs CD)
        {
            // The result is a new collection; the existing CD is only passed on to ReadCell and is
            // not filled here.
            CellDefs inpcd = new CellDefs();
            foreach (TUCase xcase in aCase.Cases)
            {
                inpcd.Cells.Add(ReadCell(xcase, book, CD));
            }
            return inpcd;
        }
        #endregion

        #region PUBLIC METHODS
        public static string CellsGetXML(CellDefs aCD, string uIdent)
        {
            TUCase pcase = new TUCase();
            pcase.AddItem("Ident").SetStr(uIdent);
            ScanCD(aCD, pcase);
            return pcase.GetXML();
        }

        public static CellDefs CellsSetXML(string aXML, Workbook book, CellDefs CD)
        {
            TUCase pcase = new TUCase();
            pcase.SetXML(aXML);
            // Takes the first nested case, which CellsGetXML writes as Cells, because Ident is
            // stored as an item rather than a case.
            return ReadCD(pcase.Cases[0], book, CD);
        }
        #endregion
    }
}
