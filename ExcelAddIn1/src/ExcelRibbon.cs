/*
 * Drives the ribbon's formula visualizer and its cell-marking and VBA buttons, with all state held
 * in statics shared by every handler. Analyze Cell clears the navigation stacks, hooks the render
 * events and opens the visualizer on the active cell. Clicking a cell or control there moves the
 * Excel selection through CellClicked, and the Back key pops CellStack and SheetStack together.
 * Object definitions live in CD: GetXml loads them from the workbook's custom XML part when a
 * workbook is opened or activated, and AddXml writes them back. The VBA code is always read and
 * written through the standard module named Module1.
 */
using System;
using System.Linq;
using Microsoft.Office.Tools.Ribbon;
using Tree = ExcelParser.PNode;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Markup;
using Excel = Microsoft.Office.Interop.Excel;
using System.Collections.Generic;
using System.Drawing;
using CellControls;
using System.Windows.Input;
using SourceGen;
using System.IO;
using ExcelParser;

namespace ExcelAddIn1 {
    public partial class ExcelRibbon {
        /// <summary>
        /// Backing field for visactive; CellClicked writes it directly so that switching it off
        /// around a peek does not discard the Visualizer the way the property setter does.
        /// </summary>
        static bool fvisactive = false;

        public static Excel.Workbook book;
        public static Excel.Worksheet sheet;
        public static Excel.Window wind; //window selection
        /// <summary>
        /// Subtracted from parse-node positions before they index the formula text or select text
        /// in the equation box.
        /// </summary>
        static int equationOffset = 0;

        /// <summary>
        /// Object definitions of the active workbook; replaced when a workbook opens, loaded from
        /// its custom XML part and saved back by AddXml.
        /// </summary>
        public static CellDefs CD = new CellDefs();

        /// <summary>
        /// Cleared by CellClicked just before it selects a cell; the explicit
        /// Worksheet1_SelectionChange call there runs only if it is still false after the
        /// selection.
        /// </summary>
        static bool cellRun = false;

        /// <summary>
        /// Marker written into the serialized definitions; AddXml finds the workbook's existing
        /// part by searching each part's XML for it.
        /// </summary>
        static string xmlident = "Dortevex.CellAnalysis";
        /// <summary>
        /// Setting it to false also discards the shared Visualizer, so vis must be recreated before
        /// it is used again.
        /// </summary>
        public static bool visactive {
            get { return fvisactive; }
            set { if (value == false) vis = null;
                fvisactive = value;
            }
        }
        /// <summary>
        /// Parallel stacks of visited cell addresses and their sheet names; both must be pushed
        /// together, because Backbutton_Click pops them as a pair.
        /// </summary>
        public static Stack<string> CellStack = new Stack<string>();
        public static Stack<string> SheetStack = new Stack<string>();
        static Visualizer vis = null;
        

        /// <summary>
        /// Reloads the definitions on every activation so CD follows whichever workbook is in
        /// front.
        /// </summary>
        void Application_WorkbookActivate(Microsoft.Office.Interop.Excel.Workbook Wb) {
            GetXml();

        }
        /// <summary>
        /// Definitions of the previous workbook are discarded before GetXml loads the new one's.
        /// </summary>
        void Application_WorkbookOpen(Excel.Workbook Wb) {
            // This is triggered when opening a new book
            CD = new CellDefs();
            GC.Collect();

            GetXml();
        }
        /// <summary>
        /// Cuts the text a parse node covers out of the formula, shifting the start by EQoffset;
        /// for "=A1+B2" with startPos 1, EQoffset 0 and length 2 it returns "A1", and a span running
        /// past the end makes Substring throw, so "ERR" is returned instead.
        /// </summary>
        string getsub(string FullEQ, int EQoffset, int startPos, int length) {
            try {
                int start = startPos + EQoffset;
                return FullEQ.Substring(start, length);
            } catch (Exception) {
                return "ERR";
            }
        }

        /// <summary>
        /// Adds a tree-view node for aNode and then recurses into its children; simple mode shows
        /// only token and text, while the detailed label adds the raw, full and offset-adjusted
        /// spans and the text each span covers.
        /// </summary>
        void RenderTree(Tree aNode, TreeNode aTreeNode, string FullEQ, int EQoffset, bool simple) {
            try {
                int start = aNode.FullStartPos() - equationOffset;
                int length = aNode.FullLength();
                string substring = getsub(FullEQ, EQoffset, start, length);
                TreeNode rootNode;
                if (simple != true) {
                    rootNode = aTreeNode.Nodes.Add("[" + aNode.token.ToString() + 
                        "] " + aNode.text + " (" + aNode.StartPos.ToString() + "-" + aNode.FinishPos.ToString() + " / " +
                        aNode.FullStartPos().ToString() + "-" + (aNode.FullStartPos() + aNode.FullLength()).ToString() + " / "
                        + start.ToString() + "-" + (start
                        + length).ToString()
                        + ") = '" + substring + "'");
                } else {
                    rootNode = aTreeNode.Nodes.Add("[" + aNode.token.ToString() + "] " + aNode.text);
                }
                for (int i = 0; i < aNode.Nodes.Count; i++) {
                    RenderTree(aNode.Nodes[i], rootNode, FullEQ, EQoffset, simple);
                }
            } catch (Exception) { }
        }
        /// <summary>
        /// Matches the sheet name case-insensitively and returns null when no sheet matches; it
        /// also refreshes the shared book from the active workbook.
        /// </summary>
        Excel.Worksheet getWorksheet(string aname) {
            ExcelRibbon.book = Globals.ThisAddIn.Application.ActiveWorkbook;
            foreach (Excel.Worksheet sheet in ExcelRibbon.book.Worksheets) {
                if (sheet.Name.ToLower() == aname.ToLower()) {
                    return sheet;
                }
            }
            return null;
        }
        /// <summary>
        /// A cell node carries the sheet name in Nodes[0], empty meaning the active sheet, and the
        /// column and row in Nodes[1] and Nodes[2]. In peek mode the selection only moves the
        /// cursor: the visualizer flag is held off while Select runs and turned back on afterwards.
        /// </summary>
        void CellClicked(Tree aNode, bool peek) {
            if (peek)
                fvisactive = false;
            ExcelRibbon.book = Globals.ThisAddIn.Application.ActiveWorkbook;
            if (aNode.Nodes[0].text != "") {
                ExcelRibbon.sheet = getWorksheet(aNode.Nodes[0].text);
                ExcelRibbon.sheet.Select();
            } else
                ExcelRibbon.sheet = ExcelRibbon.book.ActiveSheet;
            // Column and row text are joined into an A1-style address, such as "B" and "7" giving
            // "B7".
            Excel.Range ARange = ExcelRibbon.sheet.get_Range(aNode.Nodes[1].text + aNode.Nodes[2].text);
            cellRun = false;
            ARange.Select();
            if (!peek && !cellRun)
                Worksheet1_SelectionChange(ARange.Worksheet, ARange);
            vis.Show();
            // The flag is restored straight through the field, so the Visualizer instance survives
            // the peek.
            if (peek)
                fvisactive = true;
        }

        /// <summary>
        /// Peeks at the cell when the control is a cell grid, then highlights the control's part of
        /// the formula in the equation box.
        /// </summary>
        private void ControlClicked(PControl aControl)
        {
            if (aControl is CellGrid)
                CellClicked(aControl.ExcelNode, true);
            Visual view = (Visual)vis.elementHost1.Child;
            view.eqbox.Focus();
            // Positions are shifted one character right; a start below zero is clamped to 0 and a
            // zero length becomes 1, so a node at position 4 with length 0 selects one character
            // starting at 5.
            int start = aControl.ExcelNode.FullStartPos() - equationOffset+1;
            int length = aControl.ExcelNode.FullLength();
            if (start < 0) start = 0;
            if (length == 0) length++;
            view.eqbox.SelectionStart = start;
            view.eqbox.SelectionLength = length;
            view.eqbox.Focus();
        }

        /// <summary>
        /// Fills an existing cell node in place: Nodes[0] gets the active sheet name when empty,
        /// Nodes[3] the cell's value as text and Nodes[4] the type "Cell".
        /// </summary>
        void CellInitialize(Tree aNode) {
            ExcelRibbon.book = Globals.ThisAddIn.Application.ActiveWorkbook;
            if (aNode.Nodes[0].text != "") {
                ExcelRibbon.sheet = getWorksheet(aNode.Nodes[0].text);
                ExcelRibbon.sheet.Select();
            } else {
                ExcelRibbon.sheet = ExcelRibbon.book.ActiveSheet;
                aNode.Nodes[0].text = ExcelRibbon.sheet.Name;
            }
            Excel.Range ARange = ExcelRibbon.sheet.get_Range(aNode.Nodes[1].text + aNode.Nodes[2].text);
            string type = "Cell";
            // A cell holding text or nothing gives that text or "".
            string valueText = Convert.ToString(ARange.Value);
            // Nodes[0] to Nodes[2] were already read above, so Count is at least 3 and an Add
            // lands at the right index; on a repeat call the existing nodes are overwritten rather
            // than appended.
            if (aNode.Nodes.Count < 4)
                aNode.Nodes.Add(new Tree(aNode, valueText, 0, valueText.Length));
            else
                aNode.Nodes[3].text = valueText;
            if (aNode.Nodes.Count < 5)
                aNode.Nodes.Add(new Tree(aNode, type, 0, type.Length));
            else
                aNode.Nodes[4].text = type;
        }
        private void Backbutton_Click(object sender, EventArgs e) {
            // At least one entry is left on the stacks, so going back never moves past the first
            // analysed cell.
            if (CellStack.Count > 1) {
                ExcelRibbon.book = Globals.ThisAddIn.Application.ActiveWorkbook;
                CellStack.Pop();
                SheetStack.Pop();
                ExcelRibbon.sheet = getWorksheet(SheetStack.Peek());
                Excel.Range ARange = ExcelRibbon.sheet.get_Range(CellStack.Peek());
                ExcelRibbon.sheet.Select();
                ARange.Select();
                // The selection has just moved, so the active cell is now the cell restored from
                // the stacks.
                showVis(false, Globals.ThisAddIn.Application.ActiveCell);
            }
        }

        private void RefreshCell()
        {
            showVis(false, Globals.ThisAddIn.Application.ActiveCell);
        }

        /// <summary>
        /// The visualizer's mark buttons reuse the ribbon handlers, which use neither argument, and
        /// then redraw so the new border shows.
        /// </summary>
        private void mark_wrong(object sender, System.Windows.RoutedEventArgs e)
        {
            
            this.button3_Click(sender, null);
            RefreshCell();
        }

        private void mark_right(object sender, System.Windows.RoutedEventArgs e)
        {
            
            this.button4_Click(sender, null);
            RefreshCell();
        }

        private void mark_changed(object sender, System.Windows.RoutedEventArgs e)
        {
            
            this.button5_Click(sender, null);
            RefreshCell();
        }

        private void Visualizer_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == Key.Back)
                Backbutton_Click(sender, e);
        }

        /// <summary>
        /// On Enter the box's text is written as the formula of ActiveRange and the view is redrawn
        /// from that cell.
        /// </summary>
        public void eqbox_KeyUp_1(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == Key.Return) {
                Excel.Range ARange = ActiveRange;
                ARange.Formula = ((System.Windows.Controls.TextBox)sender).Text;
                showVis(false, ARange);
            }
        }

        /// <summary>
        /// Target of the equation box's Enter key; it starts null and must be set before the box is
        /// used.
        /// </summary>
        private static Excel.Range ActiveRange = null;

        //============================================= VARIABLE DEFINING

        private void button1_Click(object sender, RibbonControlEventArgs e) {
            // A new analysis starts a fresh navigation history.
            CellStack.Clear();
            SheetStack.Clear();
            // Removed first, so a second Analyze Cell does not run the handlers twice.
            WPFRender.CellClicked -= CellClicked;
            WPFRender.ControlClicked -= ControlClicked;
            WPFRender.CellClicked += new WPFRender.CellClick(CellClicked);
            WPFRender.ControlClicked += new WPFRender.ControlClick(ControlClicked);
            showVis(true, Globals.ThisAddIn.Application.ActiveCell);
        }

        private void button2_Click(object sender, RibbonControlEventArgs e) {
        }

        /// <summary>
        /// Removes every border line, so it clears any of the three marks regardless of colour.
        /// </summary>
        private void button6_Click(object sender, RibbonControlEventArgs e) {
            Excel.Range ARange = Globals.ThisAddIn.Application.ActiveCell;
            foreach (Excel.Range cell in ARange) {
                cell.Borders.LineStyle = Excel.XlLineStyle.xlLineStyleNone;
            }
        }

        /// <summary>
        /// Marks the cell as wrong with a medium red border; the "right" and "changed" handlers
        /// below use light green and orange.
        /// </summary>
        private void button3_Click(object sender, RibbonControlEventArgs e) {
            Excel.Range ARange = Globals.ThisAddIn.Application.ActiveCell;
            foreach (Excel.Range cell in ARange) {
                cell.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                cell.Borders.Weight = Excel.XlBorderWeight.xlMedium;
                // ColorTranslator.ToOle turns the RGB colour into the OLE colour integer that
                // Excel's Color property takes.
                cell.Borders.Color = ColorTranslator.ToOle(Color.FromArgb(0xCC, 0x00, 0x00));
            }
        }

        private void button4_Click(object sender, RibbonControlEventArgs e) {
            Excel.Range ARange = Globals.ThisAddIn.Application.ActiveCell;
            foreach (Excel.Range cell in ARange) {
                cell.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                cell.Borders.Weight = Excel.XlBorderWeight.xlMedium;
                cell.Borders.Color =ColorTranslator.ToOle( Color.FromArgb(0x99, 0xFF, 0x99));
            }
        }

        private void button5_Click(object sender, RibbonControlEventArgs e) {
            Excel.Range ARange = Globals.ThisAddIn.Application.ActiveCell;
            foreach (Excel.Range cell in ARange) {
                cell.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
                cell.Borders.Weight = Excel.XlBorderWeight.xlMedium;
                cell.Borders.Color = ColorTranslator.ToOle(Color.FromArgb(0xFF, 0x66, 0x00));
            }
        }


        /// <summary>
        /// Walks every procedure in Module1, joins its signature onto one line, shows the signature
        /// and body in a message box, and then deletes part of the body from the module.
        /// </summary>
        private void TestVB() {
            ExcelRibbon.book = Globals.ThisAddIn.Application.ActiveWorkbook;
            Microsoft.Vbe.Interop.VBProject vp = ExcelRibbon.book.VBProject;

            Microsoft.Vbe.Interop.vbext_ProcKind procKind = Microsoft.Vbe.Interop.vbext_ProcKind.vbext_pk_Proc;
            foreach (object x in vp.VBComponents) {
                Microsoft.Vbe.Interop.VBComponent vbcomponent = x as Microsoft.Vbe.Interop.VBComponent;
                if (vbcomponent == null)
                    continue;
                switch (vbcomponent.Name) {
                    case "Module1":
                        System.Windows.MessageBox.Show("Found: " + vbcomponent.Name);
                        Microsoft.Vbe.Interop.CodeModule code = vbcomponent.CodeModule;
                        int totalLines = code.CountOfLines;
                        // The upper bound reads CountOfLines on every pass, because the deletions
                        // below shorten the module while the loop runs.
                        for (int line = 1; line < code.CountOfLines + 1; line++) {
                            string procName = code.get_ProcOfLine(line, out procKind);
                            if (procName != string.Empty) {


                                int procLines = code.get_ProcCountLines(procName, procKind);
                                int procStart = code.get_ProcStartLine(procName, procKind);
                                int procBodyStart = code.get_ProcBodyLine(procName, procKind);
                                if (procBodyStart != procStart) {

                                    string s1 = code.get_Lines(line, procBodyStart - procStart);
                                }
                                int mult = 1;
                                // Counts the lines of a signature that continues with "_"; for
                                // "Function F(a, _" followed by "b)" the count stops at 2.
                                while(code.get_Lines(procBodyStart,mult).EndsWith("_"))
                                {
                                    mult++;
                                }
                                string procString = code.get_Lines(procBodyStart, mult);
                                // Line breaks and underscores are stripped so the multi-line
                                // signature reads as one line.
                                procString = procString.Replace("\n", string.Empty);
                                procString = procString.Replace("\r", string.Empty);
                                procString = procString.Replace("_", string.Empty);
                                line += procLines - 1;
                                int secondline = mult;
                                int headerSize = procBodyStart - procStart + 1;
                                string splits = code.get_Lines(procBodyStart + secondline, procLines - secondline - headerSize);
                                
                                System.Windows.MessageBox.Show("Procedure: " + procName + "\nSignature: " + procString + "\nCode: " + splits);

                                code.DeleteLines(procBodyStart+secondline+1, procLines - secondline - 1 - headerSize);
                                // Moves the loop index back by the number of lines the deletion
                                // removed, so it continues from the shortened procedure.
                                line = line - (procLines - secondline) + 2 + headerSize;
                            }
                        }

                        break;
                    default:
                        break;
                }

            }
        }
        /// <summary>
        /// Builds the text of a VBA module: a DescribeFunction sub that calls
        /// Application.MacroOptions, fixed helper functions, and a DefineFunctions sub that
        /// describes each defined function with at least one argument.
        /// </summary>
        private static string GenerateDefs() {
            string defs = "";
            // Counts only the functions actually emitted, so the ArgDesc array names stay
            // consecutive.
            int funcnum = 1;
            foreach (Cell item in CD.Cells) {
                if (item.Type == CellType.Fun) {
                    FunProps fprops = (FunProps)item.Props;
                    if (fprops.Arguments.Count > 0) {
                        defs += "Dim ArgDesc" + Convert.ToString(funcnum) + "(1 To " + Convert.ToString(fprops.Arguments.Count) + ") As String\n";
                        int argnum = 1;
                        foreach (Argument argument in fprops.Arguments) {
                            defs += "ArgDesc" + Convert.ToString(funcnum) + "(" + Convert.ToString(argnum) + ") = \"";
                            bool gotit = false;
                            foreach (Cell itemarg in CD.Cells) {
                                // An argument's text comes from the cell definition whose
                                // "Sheet!Ref" equals the argument's reference, written as "desc
                                // (unit), symbol" with each quote doubled.
                                if ((itemarg.Type == CellType.Var) && (itemarg.Worksheet + "!" + itemarg.Ref == argument.Reference)) {
                                    defs += (itemarg.Props.Desc + " (" + itemarg.Props.Unit + "), " + itemarg.Props.Symbol).Replace("\"", "\"\"") + "\"\n";
                                    gotit = true;
                                }

                            }
                            // Without a matching cell definition the argument's own name is used;
                            // for a function "Net Flow" with an unmatched argument B this emits
                            // ArgDesc1(2) = "B".
                            if (gotit == false)
                                defs += argument.Name.Replace("\"", "\"\"") + "\"\n";

                            argnum++;
                        }
                        // Spaces in the function name become underscores, "Net Flow" giving
                        // "Net_Flow"; the category is always "1".
                        defs += "DescribeFunction \"" + item.Props.Name.Replace(' ', '_') + "\", \"" + item.Props.Desc.Replace("\"", "\"\"") + "\", \"1\", ArgDesc" + Convert.ToString(funcnum) + "\n";
                        funcnum++;
                    }
                }
            }
            return "Sub DescribeFunction(FuncName As String, FuncDesc As String, Category As String, ArgDesc As Variant)\n" +
    "Application.MacroOptions _\nMacro:=FuncName, _\nDescription:=FuncDesc, _\nCategory:=Category, _\n" +
    "ArgumentDescriptions:=ArgDesc\nEnd Sub         \n" +
    "Function Power(Var1 , Var2)\nPower = Var1 ^ Var2\nEnd Function         \n" +
    "Function Pi()\nPi = 4 * Atn(1)\nEnd Function         \n" +
    "Function inlineIf(statement, iftrue, Optional iffalse)\n \n" +
    "If (statement) Then \ninlineIf = iftrue \nElseIf isMissing(iffalse) Then \ninlineIf = False \nElse: inlineIf = iffalse\nEndif\n\nEnd Function \n\n"+
    "Function inlineAnd(b1, b2) \ninlineAnd = b1 And b2 \nEnd Function \n" +
    "Function ABSFun(num) \n\n\n\n" +
    "ABSFun = Abs(num) \n\n" +
    "End Function \n\n" +
    "Function SQRTFun(num) \n\n" +
    "SQRTFun = Sqr(num) \nEnd Function \n\n" +
    "Function MIN(num, num2, Optional num3, Optional num4, Optional num5, Optional num6, Optional num7) \n\n" +
    "MIN = num \n\n" +
    "If (num2 < num) Then \n" +
    "MIN = num2 \n" +
    "End If \n\n\n" +
    "If (IsMissing(num3) = False) Then \nIf (num3 < MIN) Then \nMIN = num3 \nEnd If \nEnd If \n\n" +
    "If (IsMissing(num4) = False) Then \nIf (num4 < MIN) Then \nMIN = num4 \nEnd If \nEnd If \n\n" +
    "If (IsMissing(num5) = False) Then \nIf (num5 < MIN) Then \nMIN = num5 \nEnd If \nEnd If \n\n" +
    "If (IsMissing(num6) = False) Then \nIf (num6 < MIN) Then \nMIN = num6 \nEnd If \nEnd If \n\n" +
    "If (IsMissing(num7) = False) Then \nIf (num7 < MIN) Then \nMIN = num7 \nEnd If \nEnd If \n\n" +
    "End Function              \nSub DefineFunctions()\n" + defs + "\nEnd Sub\n";
        }

        /// <summary>
        /// Writes the text with "\n" turned into the platform newline; the StreamWriter replaces
        /// any existing file.
        /// </summary>
        static void writeText(string aFile, string text) {
            StreamWriter file = new StreamWriter(aFile);
            file.Write(text.Replace("\n", System.Environment.NewLine));
            file.Close();
        }

        /// <summary>
        /// Returns the whole text of the first component named Module1, or "" when that module is
        /// empty or missing.
        /// </summary>
        public static string getVBA() {
            ExcelRibbon.book = Globals.ThisAddIn.Application.ActiveWorkbook;
            Microsoft.Vbe.Interop.VBProject vp = ExcelRibbon.book.VBProject;

            foreach (object x in vp.VBComponents) {
                Microsoft.Vbe.Interop.VBComponent vbcomponent = x as Microsoft.Vbe.Interop.VBComponent;

                if (vbcomponent != null) {
                    switch (vbcomponent.Name) {
                        case "Module1":
                            Microsoft.Vbe.Interop.CodeModule code = vbcomponent.CodeModule;
                            int totalLines = code.CountOfLines;
                            if (totalLines == 0)
                                return "";
                            return code.get_Lines(1, totalLines);
                        default:
                            break;
                    }
                }
            }

            return "";



        }

        /// <summary>
        /// Replaces all code in Module1, creating a standard module of that name when none exists;
        /// an empty string therefore leaves the module empty.
        /// </summary>
        public static void setVBA(string VBACode) {
            ExcelRibbon.book = Globals.ThisAddIn.Application.ActiveWorkbook;
            Microsoft.Vbe.Interop.VBProject vp = ExcelRibbon.book.VBProject;
            bool present = false;
            bool recalc = false;
            foreach (object x in vp.VBComponents) {
                Microsoft.Vbe.Interop.VBComponent vbcomponent = x as Microsoft.Vbe.Interop.VBComponent;

                if (vbcomponent != null) {
                    switch (vbcomponent.Name) {
                        case "Module1":
                            present = true;
                            Microsoft.Vbe.Interop.CodeModule code = vbcomponent.CodeModule;
                            code.DeleteLines(1, code.CountOfLines);
                            code.AddFromString(VBACode);
                            break;
                        default:
                            break;
                    }
                }
            }
            // A new standard module is added and renamed so later reads and writes find it by the
            // name Module1.
            if (!present) {
                Microsoft.Vbe.Interop.VBComponent component = vp.VBComponents.Add(Microsoft.Vbe.Interop.vbext_ComponentType.vbext_ct_StdModule);
                component.Name = "Module1";
                component.CodeModule.AddFromString(VBACode);
            }


            ExcelRibbon.sheet = ExcelRibbon.book.ActiveSheet;
            // Recalculates the active sheet so its formulas pick up the rewritten module.
            ExcelRibbon.sheet.Calculate();
            try {
                if (recalc)
                    ExcelRibbon.book.Application.Run("Module1.DefineFunctions");
            } catch (Exception ex) {
                System.Windows.Forms.MessageBox.Show("VBA Error:" + ex.Message);
            }
        }
        private RibbonDropDownItem CreateRibbonDropDownItem() {
            return this.Factory.CreateRibbonDropDownItem();
        }

        private RibbonMenu CreateRibbonMenu() {
            return this.Factory.CreateRibbonMenu();
        }

        /// <summary>
        /// Serializes CD under the marker and stores it as the workbook's custom XML part,
        /// replacing an existing part that contains the marker. The search and replacement go
        /// through the shared book, while the final add uses the argument, so callers pass the
        /// current book.
        /// </summary>
        public static void AddXml(Excel.Workbook workbook)
        {
            string xmlCNT = XMLizer.CellsGetXML(CD, xmlident);
            foreach (Microsoft.Office.Core.CustomXMLPart part in book.CustomXMLParts) {
                // The method returns straight after deleting and re-adding, so enumeration of the
                // parts collection does not continue after it has changed.
                if (part.XML.Contains(xmlident)) {
                    part.Delete();
                    book.CustomXMLParts.Add(xmlCNT);
                    return;
                }
            }
            workbook.CustomXMLParts.Add(xmlCNT,Type.Missing);
        }
        /// <summary>
        /// Loads the stored definitions before showing the object browser, saves them back once
        /// ShowOBrowser returns, and then regenerates the VBA.
        /// </summary>
        private void button8_Click_1(object sender, RibbonControlEventArgs e) {
            GetXml();
            book = Globals.ThisAddIn.Application.ActiveWorkbook;
            OBrowser.ShowOBrowser(CD, book);
            AddXml(book);
            GenerateVB();
        }

        
        /// <summary>
        /// Puts an inlineIf function at the top of Module1 unless the module already contains one.
        /// </summary>
        public void addInlineFunctions() {
            string inlineIfCode =
                "Function inlineIf(condition, iftrue, iffalse)\n" +
                "If condition Then\n" +
                "inlineIf = iftrue\n" +
                "Else: inlineIf = iffalse\n" +
                "End If\n" +
                "End Function\n\n";
            string vbacode = getVBA();
            // The text check keeps a second inlineIf from being written into the module when one
            // is already present.
            if (!vbacode.Contains("Function inlineIf")) {
                vbacode = inlineIfCode + vbacode;
                setVBA(vbacode);
            }
        }

        /// <summary>
        /// Empties Module1 through setVBA, removing every generated function.
        /// </summary>
        private void button12_Click(object sender, RibbonControlEventArgs e) {
            setVBA("");
        }
    }
}
