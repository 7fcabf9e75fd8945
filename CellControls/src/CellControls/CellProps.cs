/*
 * Cell ties an Excel Range to a CellProps record that stores its sheet name and absolute A1
 * address. The Cell can be built from a text reference resolved against a workbook, or directly
 * from a Range. CreateFunction turns a plain cell into a function cell by replacing its props with
 * a FunProps that keeps the copied fields and adds formula data. FunProps.generateRange uses the
 * Arguments list to turn a parsed range into a comma-separated list of argument names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ExcelParser;


namespace CellControls
{
    public class Cell
    {
        public CellProps Props;
        public CellType Type;
        public Microsoft.Office.Interop.Excel.Range CellRef;

        /// <summary>
        /// Name, Ref and Worksheet read through Props, so they reflect whichever props object
        /// CreateFunction last installed.
        /// </summary>
        public string Name
        {
            get
            {
                return Props.Name;
            }
        }
        public string Ref
        {
            get
            {
                return Props.Ref;
            }
        }
        public string Worksheet
        {
            get
            {
                return Props.Worksheet;
            }
        }
        /// <summary>
        /// If any step throws, the error is shown in a message box and construction still returns,
        /// so Props or CellRef may be left unset.
        /// </summary>
        public Cell(string aCellRef, Microsoft.Office.Interop.Excel.Workbook aWorkbook)
        {
            // Creates the cell on the given cell reference and the workbook
            try
            {
                string wsName = "";
                if (aCellRef.IndexOf("!") == -1)
                {
                    wsName = aWorkbook.Application.ActiveSheet.Name;
                }
                else
                {
                    // For "Sheet1!B2", wsName becomes "Sheet1" and aCellRef becomes "B2"; the
                    // sheet part is used as written, with no quote handling.
                    wsName = aCellRef.Substring(0, aCellRef.IndexOf("!"));
                    aCellRef = aCellRef.Substring(aCellRef.IndexOf("!") + 1, aCellRef.Length - aCellRef.IndexOf("!") - 1);
                }
                // getWorksheet falls back to the workbook's active sheet when no sheet name
                // matches, so an unknown sheet name silently resolves there.
                Microsoft.Office.Interop.Excel.Worksheet ws = ExcelTools.getWorksheet(wsName, aWorkbook);
                Props = new CellProps();
                CellRef = ws.get_Range(aCellRef);

                // With the default arguments, get_Address gives an absolute address without the
                // sheet, such as "$B$2", which is the form GetCell and AddCell compare against.
                Props.Ref = CellRef.get_Address(System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
                Props.Worksheet = CellRef.Worksheet.Name;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error with cell: " + ex.Message);
            }
        }

        public Cell(Microsoft.Office.Interop.Excel.Range aCellRef)
        {
            // Creates a cell with the CellReference and properties given.
            Props = new CellProps();
            CellRef = aCellRef;
            Props.Ref = CellRef.get_Address(System.Reflection.Missing.Value, System.Reflection.Missing.Value, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            Props.Worksheet = CellRef.Worksheet.Name;
            // The name strips the dollar signs from the address, so "$B$2" becomes "B2".
            Props.Name = Ref.Replace("$", "").Replace("!", "_");
        }

        public void CreateFunction(Microsoft.Office.Interop.Excel.Workbook book, CellControls.CellDefs global)
        {
            Type = CellType.Fun;
            // The old props are kept so that sheet, address, name and description values carry
            // over into the new FunProps through assign.
            CellProps oldprops = this.Props;
            this.Props = new FunProps(this);
            this.Props.assign(oldprops);
        }


   }


    #region cell_props
    public class CellProps
    {
        public string Worksheet;
        public string Ref;
        public string Name;
        public string Desc;
        public string Symbol;
        public string Unit;

        /// <summary>
        /// assign copies all six fields, so the CellProps subclasses can take over a base record
        /// without losing data.
        /// </summary>
        public void assign(CellProps aProp)
        {
            // Assigns values to a CellProp.
            Name = aProp.Name;
            Ref = aProp.Ref;
            Worksheet = aProp.Worksheet;
            Desc = aProp.Desc;
            Symbol = aProp.Symbol;
            Unit = aProp.Unit;
        }
    }

    public class ConstProps : CellProps
    {
        public double Val; // This is the constant value
        public ConstProps()
        {
            // Constructor
        }
    }

    public class VarProps : CellProps
    {
        public double Min; // Minimum expected value
        public double Max; // Maximum expected value
        public double Def; // Default value
        public VarProps()
        {
            // Constructor
        }
    }

    public class FunProps : CellProps
    {
        public static CellDefs fCD;
        public Cell parent;
        public List<Argument> Arguments = new List<Argument>();
        public List<Cell> Dependents = new List<Cell>();
        public List<Cell> Precendents = new List<Cell>();
        public string Formula;
        public ExcelParser.PNode Tree;

        public FunProps(Cell aParent)
        {
            // Constructor
            parent = aParent;
        }
        /// <summary>
        /// aNode is expected to have two cell children, each with the column letters in Nodes[1]
        /// and the row text in Nodes[2]. Cells are visited row by row, so A1:B2 yields the names
        /// for A1, B1, A2 and B2 in that order.
        /// </summary>
        public string generateRange(PNode aNode)
        {
            string sOut = "";
            int minRow = Convert.ToInt32(aNode.Nodes[0].Nodes[2].text);
            int maxRow = Convert.ToInt32(aNode.Nodes[1].Nodes[2].text);
            int minCol = ExcelTools.getIndexFromColumn(aNode.Nodes[0].Nodes[1].text);
            int maxCol = ExcelTools.getIndexFromColumn(aNode.Nodes[1].Nodes[1].text);

            for (int r = minRow; r <= maxRow; r++)
			{
                for (int c = minCol; c <= maxCol; c++)
                {
                    // getIndexFromColumn returns the column number plus one (A gives 2), and
                    // getColumnNameFromIndex treats its input as one-based. Subtracting one turns
                    // column 2 back into "A".
                    string cRef = ExcelTools.getColumnNameFromIndex(c - 1) + Convert.ToString(r);

                    string aRef = "";

                    string srch;
                    foreach (Argument aArg in this.Arguments)
                    {
                        // An argument reference such as "Sheet1!$A$1" is reduced to "a1" before
                        // matching. This means arguments on different sheets with the same address
                        // cannot be told apart.
                        srch = aArg.Reference.Replace("$", "").ToLower();
                        if (srch.Contains('!'))
                            srch = srch.Substring(srch.IndexOf('!') + 1);

                        // There is no break, so if several arguments match, the last one in the
                        // list supplies the name; if none match, aRef stays empty.
                        if (srch == cRef.ToLower())
                        {
                            aRef = aArg.Name;
                        }
                    }

                    if (sOut == "")
                    {
                        sOut = aRef;
                    }else
                    {
                        sOut += ", " + aRef;
                    }
                }
            }
            return sOut;
        }
    }
    #endregion
}
