using System;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace CellControls
{
    public static class ExcelTools
    {
        /// <summary>
        /// Takes a 1-based column; e.g. 28 becomes 27, giving "B", then 27/26-1 = 0 puts "A" in
        /// front, so "AB".
        /// </summary>
        public static string getColumnNameFromIndex(int column)
        {
            // Returns the string representation of the Column.
            // E.g. 1 returns A, 2 returns B, etc.
            column--;
            string columnString = Convert.ToString((char)(65 + column % 26));
            while (column >= 26)
            {
                column = column / 26 - 1;
                columnString = Convert.ToString((char)(65 + column % 26)) + columnString;
            }
            return columnString;
        }
        /// <summary>
        /// Letters must be upper case, since a letter not found counts as 0.
        /// </summary>
        public static int getIndexFromColumn(string aCol)
        {
            // Returns the resolved Int value of the column entered, offset by one.
            // E.g. A returns 2, B returns 3, AA returns 28, etc.
            string s = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            int count = aCol.Length;
            int iStore = 0;
            foreach (char aChar in aCol)
            {
                // Base-26 sum with A as 1; "AA" gives 1*26 + 1 = 27, and adding 1 makes 28.
                iStore += Convert.ToInt32(Math.Truncate((s.IndexOf(aChar) + 1) * (Math.Pow(26, count - 1))));
                count--;
            }
            return iStore + 1;

        }

        public static Worksheet getWorksheet(string aname, Microsoft.Office.Interop.Excel.Workbook book)
        {
            // This function returns the worksheet given from the workbook reference.
            // If the worksheet cannot be found, it will select the active sheet
            foreach (Worksheet ws in book.Worksheets)
            {
                if (ws.Name.ToLower() == aname.ToLower())
                {
                    return ws;
                }
            }
            // Falls back to the active sheet when no name matches, so a mistyped name does not
            // raise an error.
            return book.ActiveSheet;
        }
        public static Microsoft.Office.Interop.Excel.Range getCell(string FullReference, Microsoft.Office.Interop.Excel.Workbook book)
        {
            Worksheet homesheet;
            if (FullReference.IndexOf("!") != -1)
            {
                // A quoted sheet part, such as 'My Sheet', loses its quotes, and a doubled quote
                // inside it reads as one.
                homesheet = getWorksheet(FullReference.Substring(0, FullReference.IndexOf("!")).Trim('\'').Replace("''", "'"), book);
                FullReference = FullReference.Substring(FullReference.IndexOf("!") + 1, FullReference.Length - FullReference.IndexOf("!") - 1);
            }
            else
            {
                homesheet = book.ActiveSheet;
            }
            return homesheet.get_Range(FullReference);
        }

        /// <summary>
        /// Works on children first, so cell nodes deeper down are replaced before their parent is
        /// checked.
        /// </summary>
        public static ExcelParser.PNode initializeCells(ExcelParser.PNode anode, Microsoft.Office.Interop.Excel.Workbook WB, Worksheet homesheet)
        {
            // This function will create PCellNodes out of PNodes.
            // This function is a recursive one that maintains the stucture
            // - of the parse tree.
            try
            {
                for (int i = 0; i < anode.Nodes.Count; i++)
                {
                    anode.Nodes[i] = initializeCells(anode.Nodes[i], WB, homesheet);
                }
                // Only PNCell nodes that are not yet PCellNodes get changed, so running this
                // twice leaves them as they are.
                if (anode.token == ExcelParser.ExcelParser.PNCell)
                {
                    if (!(anode is ExcelAddIn1.PCellNode))
                    {
                        Worksheet aWs = null;
                        if (anode.Nodes[0].text == "")
                        {
                            aWs = homesheet;
                        }
                        else
                        {
                            foreach (Worksheet aw in WB.Worksheets)
                            {
                                // Sheet names are matched with case here, unlike getWorksheet.
                                if (aw.Name == anode.Nodes[0].text)
                                {
                                    aWs = aw;
                                }
                            }
                            if (aWs == null)
                            {
                                System.Windows.Forms.MessageBox.Show("Could not find sheet:" + anode.Nodes[0].text);
                            }
                        }

                        // Rows start at 1; a node with row 0 or less is handed back unchanged.
                        if (Convert.ToInt32(anode.Nodes[2].text) <= 0)
                        {
                            System.Windows.Forms.MessageBox.Show("Invalid ROW Reference");
                            return anode;
                        }

                        Microsoft.Office.Interop.Excel.Range aRange = aWs.get_Range(anode.Nodes[1].text + anode.Nodes[2].text);

                        ExcelAddIn1.PCellNode RNode = new ExcelAddIn1.PCellNode(anode, aRange);
                        // The node takes its colour from the cell's border colour.
                        RNode.Color = System.Drawing.ColorTranslator.FromOle((int)aRange.Borders.Color);
                        RNode.init(true, 0);
                        RNode.initOffset(-6, 0);
                        return RNode;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("error:" + ex.Message);
            }
            return anode;
        }

        
    }
}
