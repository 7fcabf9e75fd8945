/*
 * Drives the add-in's ribbon as a user would. The constructor starts the add-in on an Excel
 * Application, takes its first ribbon, raises OnLoad and opens a blank book with B1 = 3 and B2 =
 * B1*2. Helpers find a button by label across every tab and group, select a cell, click a control,
 * look up the definition in the static ExcelRibbon.CD registry, and read the single custom XML
 * part that holds the definitions. Tests check toggle states, the stored XML, cell borders, the
 * VBA project and the forms opened by the Objects and generator buttons.
 */
using System.Drawing;
using System.Linq;
using CellControls;
using ExcelAddIn1;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.Vbe.Interop;
using Xunit;
using Forms = System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// The ribbon's jobs as the host raises them: the add-in started on the Excel stand-in, its
    /// ribbon loaded, a new book open with B1 = 3 and B2 = B1*2 (shown 6), a cell selected and a
    /// control clicked. Analyze Cell (WPF) and Objects (a modal dialog) are not run.
    /// </summary>
    [Collection("CellControls")]
    public class RibbonTests
    {
        readonly Application excel = new Application();
        readonly RibbonBase ribbon;
        readonly Workbook book;

        public RibbonTests()
        {
            // Only the first ribbon returned by Start is used, and OnLoad is raised before any
            // control is touched, as the host would do.
            ribbon = new ThisAddIn(excel).Start()[0];
            ribbon.OnLoad();
            book = excel.Open(null);
            book.ActiveSheet.get_Range("B1").Formula = "3";
            // B2 gets its shown value 6 first and its formula after, the same order SetFormula
            // uses in the generator tests.
            book.ActiveSheet.get_Range("B2").Value = 6.0;
            book.ActiveSheet.get_Range("B2").Formula = "=B1*2";
        }

        RibbonButton Control(string label)
        {
            // Single throws if no button or more than one button carries the label.
            return ribbon.Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonButton>().Single(b => b.Label == label);
        }

        bool Checked(string label)
        {
            return ((RibbonToggleButton)Control(label)).Checked;
        }

        void Select(string address)
        {
            excel.ActiveSheet.get_Range(address).Select();
        }

        void Click(string address, string label)
        {
            Select(address);
            Control(label).PerformClick();
        }

        Cell Definition(string address)
        {
            // GetCell returns null for a cell with no definition, as the second Variable click
            // shows.
            return ExcelRibbon.CD.GetCell(excel.ActiveSheet.get_Range(address));
        }

        string StoredXml()
        {
            // Single requires exactly one custom XML part, so all definitions share one part.
            return book.CustomXMLParts.Cast<CustomXMLPart>().Single().XML;
        }

        [Fact]
        public void Variable_defines_the_cell_in_the_workbook_and_a_second_click_drops_it()
        {
            Click("B1", "Variable");
            Assert.Equal(CellType.Var, Definition("B1").Type);
            Assert.True(Checked("Variable"));
            Assert.Contains("$B$1", StoredXml());

            // A second click on the same cell removes the definition and its entry in the stored
            // XML.
            Click("B1", "Variable");
            Assert.Null(Definition("B1"));
            Assert.DoesNotContain("$B$1", StoredXml());
        }

        [Fact]
        public void Function_defines_the_cell_with_its_formula_and_defines_the_cells_it_uses()
        {
            // Clicking Function on B2 also defines B1, which B2 uses, as a variable.
            Click("B2", "Function");
            FunProps props = (FunProps)Definition("B2").Props;
            Assert.Equal(CellType.Fun, Definition("B2").Type);
            Assert.Equal("=B1*2", props.Formula);
            Argument argument = Assert.Single(props.Arguments);
            Assert.Equal("B1", argument.Name);
            Assert.Equal("Sheet1!$B$1", argument.Reference);
            Assert.Equal(CellType.Var, Definition("B1").Type);
            Assert.Contains("=B1*2", StoredXml());
        }

        [Fact]
        public void A_cell_has_one_kind_at_a_time()
        {
            Click("B2", "Function");
            // Variable on a function cell turns it into a variable, and the Ref check confirms no
            // second definition for $B$2.
            Click("B2", "Variable");
            Assert.Equal(CellType.Var, Definition("B2").Type);
            Assert.False(Checked("Function"));
            Assert.Single(ExcelRibbon.CD.Cells, c => c.Ref == "$B$2");
        }

        [Fact]
        public void Selecting_a_cell_shows_its_definition_on_the_toggles()
        {
            Click("B2", "Function");
            Select("C1");
            // An undefined cell clears both toggles.
            Assert.False(Checked("Variable") || Checked("Function"));
            Select("B1");
            Assert.True(Checked("Variable") && !Checked("Function"));
            Select("B2");
            Assert.True(!Checked("Variable") && Checked("Function"));
        }

        /// <summary>
        /// Colours are given as RGB components and compared through ColorTranslator.ToOle, the OLE
        /// colour form that Excel borders report.
        /// </summary>
        [Theory]
        [InlineData("Mark Wrong", 0xCC, 0x00, 0x00)]
        [InlineData("Mark Right", 0x99, 0xFF, 0x99)]
        [InlineData("Mark Changed", 0xFF, 0x66, 0x00)]
        public void A_mark_borders_the_active_cell_until_Clear_Marks(string label, int red, int green, int blue)
        {
            Click("B1", label);
            // borders is kept and read again after Clear Marks, so it reflects the cell's current
            // state.
            Borders borders = book.ActiveSheet.get_Range("B1").Borders;
            Assert.Equal(XlLineStyle.xlContinuous, borders.LineStyle);
            Assert.Equal(XlBorderWeight.xlMedium, borders.Weight);
            Assert.Equal(ColorTranslator.ToOle(Color.FromArgb(red, green, blue)), borders.Color);
            // Only the active cell, B1, gets the border.
            Assert.Equal(XlLineStyle.xlLineStyleNone, book.ActiveSheet.get_Range("B2").Borders.LineStyle);

            Click("B1", "Clear Marks");
            Assert.Equal(XlLineStyle.xlLineStyleNone, borders.LineStyle);
        }

        [Fact]
        public void Clear_VBA_empties_Module1_creating_it_when_missing()
        {
            // The new book starts with no VBA components, and the first click creates Module1 as
            // the only one.
            Control("Clear VBA").PerformClick();
            VBComponent module = Assert.Single(book.VBProject.VBComponents.Cast<VBComponent>());
            Assert.Equal("Module1", module.Name);

            module.CodeModule.AddFromString("Function F()\nF = 1\nEnd Function\n");
            // With code present, the second click empties Module1 and adds no other module.
            Control("Clear VBA").PerformClick();
            Assert.Equal(0, module.CodeModule.CountOfLines);
            Assert.Single(book.VBProject.VBComponents.Cast<VBComponent>());
        }

        [Fact]
        public void Closing_Objects_writes_the_definitions_into_Module1_with_quotes_doubled()
        {
            Click("B1", "Variable");
            Click("B2", "Function");
            // PerformClick on Objects opens a modal dialog and returns only when it closes. A
            // Windows Forms timer, ticking in the dialog's message loop, returns early until a
            // form titled Objects exists. It then sets column 4 of the row whose column 3 is $B$1
            // and closes the dialog.
            Forms.Timer timer = new Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                Forms.Form objects = Forms.Application.OpenForms.Cast<Forms.Form>().SingleOrDefault(f => f.Text == "Objects");
                if (objects == null)
                    return;
                Forms.DataGridView grid = objects.Controls.OfType<Forms.DataGridView>().Single();
                grid.Rows.Cast<Forms.DataGridViewRow>().Single(r => (string)r.Cells[3].Value == "$B$1").Cells[4].Value = "Width \"w\"";
                objects.Close();
            };
            timer.Start();
            Control("Objects").PerformClick();
            timer.Dispose();
            CodeModule module = book.VBProject.VBComponents.Cast<VBComponent>().Single().CodeModule;
            // The edited description ends up in Module1 with its quotes doubled, as VBA string
            // literals need: Width "w" becomes Width ""w"".
            Assert.Contains("ArgDesc1(1) = \"Width \"\"w\"\" (), \"", module.get_Lines(1, module.CountOfLines));
        }

        [Fact]
        public void A_cell_node_takes_the_cells_value_as_text()
        {
            book.ActiveSheet.get_Range("C1").Value = "abc";
            ExcelParser.PNode cell = ExcelParser.ExcelParser.ParseText("=C1");
            // The loop follows first children down from the root until it reaches the cell node.
            while (cell.token != ExcelParser.ExcelParser.PNCell)
                cell = cell.Nodes[0];
            WPFRender.InitCell(cell);
            // After InitCell the node's children hold the sheet name, the cell's text value and
            // the kind "Cell".
            Assert.Equal(new[] { "Sheet1", "abc", "Cell" }, new[] { cell.Nodes[0].text, cell.Nodes[3].text, cell.Nodes[4].text });
        }

        [Theory]
        [InlineData("Visual Basic", "Function MethodB2(B1, B2)")]
        [InlineData("C# Method", "public bool MethodB2(double B1, double B2)")]
        [InlineData("C# Struct Method", "public struct MethodB2_Inputs")]
        [InlineData("Delphi Method", "function MethodB2(B1, B2 :double) : boolean;")]
        [InlineData("Delphi Struct Method", "MethodB2_Inputs = record")]
        public void A_generator_shows_the_code_of_the_active_function(string label, string firstLine)
        {
            Click("B1", "Variable");
            Click("B2", "Function");
            // Each generator opens a form titled Generation with one text box holding the code.
            Click("B2", label);
            Forms.Form window = Forms.Application.OpenForms.Cast<Forms.Form>().Single(f => f.Text == "Generation");
            string code = window.Controls.OfType<Forms.TextBox>().Single().Text;
            Assert.StartsWith(firstLine, code);
            Assert.Contains("B1*2", code);
        }

        [Fact]
        public void Opening_a_workbook_reads_its_definitions_back()
        {
            // Opening book.xlsx loads its stored definitions: B1 as a variable with description
            // Width, unit m and symbol w, and B2 as a function of B1.
            excel.Open("book.xlsx");
            Cell width = Definition("B1");
            Assert.Equal(CellType.Var, width.Type);
            Assert.Equal(new[] { "B1", "Width", "m", "w" }, new[] { width.Name, width.Props.Desc, width.Props.Unit, width.Props.Symbol });
            FunProps twice = (FunProps)Definition("B2").Props;
            Assert.Equal(CellType.Fun, Definition("B2").Type);
            Assert.Equal("=B1*2", twice.Formula);
            Assert.Equal("Sheet1!$B$1", Assert.Single(twice.Arguments).Reference);
            Select("B2");
            Assert.True(Checked("Function"));

            // Opening a blank book empties the registry, so definitions do not carry over between
            // books.
            excel.Open(null);
            Assert.Empty(ExcelRibbon.CD.Cells);
        }
    }
}
