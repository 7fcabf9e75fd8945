using System;
using System.Reflection;
using CellControls;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;
using Tree = ExcelParser.PNode;

namespace ExcelAddIn1 {
    public partial class ExcelRibbon {
        private void ExcelRibbon_Load(object sender, RibbonUIEventArgs e) {
            Excel.Application app = Globals.ThisAddIn.Application;
            app.WorkbookOpen += Application_WorkbookOpen;
            app.WorkbookActivate += Application_WorkbookActivate;
            app.SheetSelectionChange += Worksheet1_SelectionChange;
            WPFRender.CellInitialize += CellInitialize;
        }

        /// <summary>
        /// Loads CD from the active workbook's custom XML part that holds the marker.
        /// </summary>
        static void GetXml() {
            book = Globals.ThisAddIn.Application.ActiveWorkbook;
            foreach (Microsoft.Office.Core.CustomXMLPart part in book.CustomXMLParts) {
                if (part.XML.Contains(xmlident))
                    CD = XMLizer.CellsSetXML(part.XML, book, CD);
            }
        }

        void Worksheet1_SelectionChange(object Sh, Excel.Range Target) {
            cellRun = true;
            Cell cell = CD.GetCell(Target);
            toggleButton2.Checked = cell != null && cell.Type == CellType.Var;
            toggleButton3.Checked = cell != null && cell.Type == CellType.Fun;
            if (visactive)
                showVis(true, Target);
        }

        /// <summary>
        /// Defines the active cell as the given kind, or drops its definition, and saves CD.
        /// </summary>
        void DefineActiveCell(bool define, CellType type) {
            book = Globals.ThisAddIn.Application.ActiveWorkbook;
            Excel.Range ARange = Globals.ThisAddIn.Application.ActiveCell;
            Cell cell = CD.GetCell(ARange);
            if (cell != null)
                CD.Cells.Remove(cell);
            if (define) {
                cell = new Cell(ARange);
                cell.Type = type;
                if (type == CellType.Fun) {
                    cell.CreateFunction(book, CD);
                    CellAnalysis.InitializeFunction((FunProps)cell.Props, book, CD);
                }
                CD.AddCell(cell);
            }
            toggleButton2.Checked = define && type == CellType.Var;
            toggleButton3.Checked = define && type == CellType.Fun;
            AddXml(book);
        }

        private void toggleButton2_Click(object sender, RibbonControlEventArgs e) {
            DefineActiveCell(toggleButton2.Checked, CellType.Var);
        }

        private void toggleButton3_Click(object sender, RibbonControlEventArgs e) {
            DefineActiveCell(toggleButton3.Checked, CellType.Fun);
        }

        /// <summary>
        /// Writes Module1: the definitions sub and helpers, then one VBA function per defined
        /// function.
        /// </summary>
        static void GenerateVB() {
            string code = GenerateDefs();
            foreach (Cell item in CD.Cells) {
                if (item.Type == CellType.Fun)
                    code += SourceGen.SourceGen.GenerateVB(book, (FunProps)item.Props, CD);
            }
            setVBA(code);
        }

        /// <summary>
        /// Runs a generator on the active cell's definition and shows the code; a cell that is not
        /// a defined function gets a message instead.
        /// </summary>
        void Generate(Func<Cell, Excel.Workbook, CellDefs, string> generator) {
            book = Globals.ThisAddIn.Application.ActiveWorkbook;
            Cell cell = CD.GetCell(Globals.ThisAddIn.Application.ActiveCell);
            if (cell == null || cell.Type != CellType.Fun) {
                System.Windows.Forms.MessageBox.Show("The active cell is not a defined function.");
                return;
            }
            SourceGen.Generation.ShowCode(generator(cell, book, CD));
        }

        private void button11_Click(object sender, RibbonControlEventArgs e) {
            Generate(SourceGen.SourceGen.Gen_VBA);
        }

        private void button9_Click(object sender, RibbonControlEventArgs e) {
            Generate(SourceGen.SourceGen.Gen_CSharp);
        }

        private void button13_Click(object sender, RibbonControlEventArgs e) {
            Generate(SourceGen.SourceGen.Gen_CSharp_Struct);
        }

        private void button10_Click(object sender, RibbonControlEventArgs e) {
            Generate(SourceGen.SourceGen.Gen_Delphi);
        }

        private void button14_Click(object sender, RibbonControlEventArgs e) {
            Generate(SourceGen.SourceGen.Gen_Delphi_Struct);
        }

        private void button2_Click_1(object sender, RibbonControlEventArgs e) {
            book = Globals.ThisAddIn.Application.ActiveWorkbook;
            SourceGen.Generation.ShowCode(SourceGen.SourceGen.Gen_CSharp_All(book, CD));
        }

        /// <summary>
        /// Analyze Cell's view of ARange; push records the cell on the navigation stacks unless it
        /// is already on top of them, as after Back or a click in the view selects it.
        /// </summary>
        void showVis(bool push, Excel.Range ARange) {
            string address = ARange.get_Address(Missing.Value, Missing.Value, Excel.XlReferenceStyle.xlA1, Missing.Value, Missing.Value);
            if (push && !(CellStack.Count > 0 && CellStack.Peek() == address && SheetStack.Peek() == ARange.Worksheet.Name)) {
                CellStack.Push(address);
                SheetStack.Push(ARange.Worksheet.Name);
            }
            ActiveRange = ARange;
            book = Globals.ThisAddIn.Application.ActiveWorkbook;
            string formula = ARange.Formula;
            Tree tree = ExcelTools.initializeCells(ExcelParser.ExcelParser.ParseText(formula), book, ARange.Worksheet);
            PCFunction.fCD = CD;
            if (vis == null) {
                vis = new Visualizer();
                Visual visual = (Visual)vis.elementHost1.Child;
                visual.eqbox.KeyUp += eqbox_KeyUp_1;
                visual.KeyDown += Visualizer_KeyDown;
                visual.markWrong.Click += mark_wrong;
                visual.markRight.Click += mark_right;
                visual.markChanged.Click += mark_changed;
            }
            Visual view = (Visual)vis.elementHost1.Child;
            view.area.Content = WPFRender.RenderNode(tree);
            view.eqbox.Text = formula;
            // Node positions index the formula as shown in eqbox; ControlClicked and RenderTree
            // each add one back after subtracting equationOffset.
            equationOffset = 1;
            vis.treeView1.Nodes.Clear();
            RenderTree(tree, vis.treeView1.Nodes.Add(formula), formula, 1, false);
            visactive = true;
            vis.Show();
        }
    }
}
