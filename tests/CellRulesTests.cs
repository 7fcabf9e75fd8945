/*
 * Tests the cell-definition registry, argument extraction, code generation and dependency tracing
 * on a workbook built on disk. The constructor writes a two-sheet package with the Open XML SDK,
 * opens it through the interop Application and deletes the temporary file. It then registers
 * Sheet1!B1 in the shared CellDefs as the variable Flow. Function writes a formula into a Sheet1
 * cell, registers that cell, and runs CreateFunction and then InitializeFunction, so each test
 * starts from a defined cell whose arguments are already built. VB renders such a cell as a Visual
 * Basic function.
 */
using System;
using System.IO;
using System.Linq;
using CellControls;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Office.Interop.Excel;
using Xunit;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Tests
{
    /// <summary>
    /// A book of two empty sheets, Sheet1 and Sheet2, with Sheet1!B1 defined as the variable "Flow".
    /// </summary>
    [Collection("CellControls")]
    public class CellRulesTests
    {
        readonly Workbook book;
        readonly Worksheet sheet1, sheet2;
        readonly CellDefs cd = new CellDefs();

        public CellRulesTests()
        {
            // A fresh GUID gives each test instance its own file name, and the file is only needed
            // until the book is opened.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (SpreadsheetDocument doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                WorkbookPart part = doc.AddWorkbookPart();
                part.Workbook = new X.Workbook(new X.Sheets());
                // Sheet ids start at 1, and each sheet entry takes its relationship id from
                // GetIdOfPart for the part just added, so the loop yields Sheet1 and then Sheet2.
                for (uint i = 1; i <= 2; i++)
                {
                    WorksheetPart sheet = part.AddNewPart<WorksheetPart>();
                    sheet.Worksheet = new X.Worksheet(new X.SheetData());
                    part.Workbook.Sheets.Append(new X.Sheet { Name = "Sheet" + i, Id = part.GetIdOfPart(sheet), SheetId = i });
                }
            }
            book = new Application().Open(path);
            // The temporary file is removed once opened, so no file is left behind per test.
            File.Delete(path);
            // Worksheets is indexed from zero here: 0 is Sheet1 and 1 is Sheet2, in the order they
            // were appended.
            sheet1 = book.Worksheets[0];
            sheet2 = book.Worksheets[1];
            // The value returned by AddCell is kept rather than the new Cell, because AddCell
            // hands back the existing definition when one already covers the same sheet and
            // address.
            Cell flow = cd.AddCell(new Cell(sheet1.get_Range("B1")));
            flow.Type = CellType.Var;
            flow.Props.Name = "Flow";
        }

        Cell Function(string address, string formula)
        {
            // The formula goes onto the range before the cell is registered and analysed, so the
            // analysis sees it.
            sheet1.get_Range(address).Formula = formula;
            Cell cell = cd.AddCell(new Cell(sheet1.get_Range(address)));
            cell.CreateFunction(book, cd);
            // The cast assumes CreateFunction has given the cell a FunProps.
            CellAnalysis.InitializeFunction((FunProps)cell.Props, book, cd);
            return cell;
        }

        string VB(Cell function)
        {
            return SourceGen.SourceGen.GenerateVB(book, (FunProps)function.Props, cd);
        }

        [Fact]
        public void AddCellKeepsOneDefinitionPerSheetAndAddress()
        {
            // Cells[0] is Flow, the only definition the constructor added.
            Cell flow = cd.Cells[0];
            // "$B$1" and "B1" name the same cell, so AddCell returns the existing definition and
            // adds none.
            Assert.Same(flow, cd.AddCell(new Cell(sheet1.get_Range("$B$1"))));
            // The same address on Sheet2 is another cell, so it gets a new definition that GetCell
            // finds again.
            Cell other = cd.AddCell(new Cell(sheet2.get_Range("B1")));
            Assert.NotSame(flow, other);
            Assert.Same(other, cd.GetCell(sheet2.get_Range("B1")));
        }

        [Fact]
        public void ArgumentsKeepTheSheetOfEachCellAndRange()
        {
            // Each argument keeps its own sheet. Sheet2!B1 and the range Sheet2!B2:B3 stay on
            // Sheet2, the range is expanded cell by cell, and the unqualified B1 resolves to
            // Sheet1, where it is named Flow. Arguments follow formula order.
            Cell function = Function("D1", "=Sheet2!B1+SUM(Sheet2!B2:B3)+B1");
            Assert.Equal(new[] { "B1 Sheet2!$B$1", "B2 Sheet2!$B$2", "B3 Sheet2!$B$3", "Flow Sheet1!$B$1" },
                ((FunProps)function.Props).Arguments.Select(a => a.Name + " " + a.Reference));
        }

        [Fact]
        public void CellNodeReadsADateInColumnAWithNoLabelLeftOfIt()
        {
            // Column A has no column to its left, so no label can be read and Name stays empty,
            // while Value is the date's default ToString text.
            sheet1.get_Range("A1").Value = new DateTime(2024, 5, 1);
            ExcelAddIn1.PCellNode node = new ExcelAddIn1.PCellNode(ExcelParser.ExcelParser.ParseText("=A1").Nodes[0], sheet1.get_Range("A1"));
            node.init(true, 0);
            Assert.Equal(new DateTime(2024, 5, 1).ToString(), node.Value);
            Assert.Equal("", node.Name);
        }

        [Fact]
        public void GetCellReadsTheNamedSheetQuotedOrNot()
        {
            // The quoted and the unquoted sheet name resolve to the same worksheet object.
            Assert.Same(sheet2, ExcelTools.getCell("Sheet2!B1", book).Worksheet);
            Assert.Same(sheet2, ExcelTools.getCell("'Sheet2'!B1", book).Worksheet);
        }

        [Fact]
        public void SameAddressOnTwoSheetsNamesEachSheetsArgument()
        {
            // Sheet1!B1 appears as Flow and Sheet2!B1 keeps its plain address, so the two
            // same-address cells stay distinct arguments.
            Assert.Equal("Function D1(Flow, B1)\nD1 = Flow-B1\nEnd Function\n\n", VB(Function("D1", "=B1-Sheet2!B1")));
        }

        [Fact]
        public void FunctionOfOneRangeTakesEveryCellOfIt()
        {
            // The range B1:B3 becomes three arguments and three MAX operands, with B1 shown by its
            // name Flow.
            Assert.Equal("Function D1(Flow, B2, B3)\nD1 = MAX(Flow, B2, B3)\nEnd Function\n\n", VB(Function("D1", "=MAX(B1:B3)")));
        }

        [Fact]
        public void SumBecomesABracketedAdditionForEachLanguage()
        {
            // SUM over B1:B3 becomes the bracketed (Flow+B2+B3) in every language. C# ends with
            // ';', the VBA line has no terminator, Delphi assigns with ':=', and GenerateVB wraps
            // the line in a Function.
            Cell function = Function("D1", "=SUM(B1:B3)*2");
            FunProps props = (FunProps)function.Props;
            Assert.Equal("D1 = (Flow+B2+B3)*2;\n", SourceGen.SourceGen.GenerateCS_Expression(props, book, cd));
            Assert.Equal("D1 = (Flow+B2+B3)*2\n", SourceGen.SourceGen.Gen_VBA_Fun(function, book, cd));
            Assert.Equal("D1 := (Flow+B2+B3)*2;\n", SourceGen.SourceGen.GenerateDelphi_Expression(props, book, cd));
            Assert.Equal("Function D1(Flow, B2, B3)\nD1 = (Flow+B2+B3)*2\nEnd Function\n\n", VB(function));
        }

        [Fact]
        public void TraceTreeListsEachCellOnceAfterTheCellsItUses()
        {
            // B4 uses B3, B1 and B2, B3 uses B2, and B2 uses B1. The trace lists each cell once,
            // after the cells it uses, even though B1 and B2 are reached several times.
            Function("B2", "=B1*2");
            Function("B3", "=B2+1");
            Cell b4 = Function("B4", "=B3*B1+B2");
            Assert.Equal(new[] { "Flow", "B2", "B3", "B4" }, SourceGen.SourceGen.TraceTree(b4, cd, book).Select(c => c.Name));
        }

        [Fact]
        public void TraceTreeEndsAtAFormulaThatUsesItself()
        {
            // B2 refers to itself, and the trace stops rather than looping, giving Flow and then
            // B2.
            Cell b2 = Function("B2", "=B2+B1");
            Assert.Equal(new[] { "Flow", "B2" }, SourceGen.SourceGen.TraceTree(b2, cd, book).Select(c => c.Name));
        }
    }
}
