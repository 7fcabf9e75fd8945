/*
 * Tests the source generators on a one-sheet book in which B1 holds 3 as a variable and B2 is a
 * function of B1, while tests add B3 with a formula of their own. SetFormula writes a cell's shown
 * value before its formula. Define registers a cell in the shared CellDefs, and Function also runs
 * CreateFunction and InitializeFunction on it. Each generator takes the target cell, the book and
 * the registry, lists the cells the target depends on, and emits VB, VBA, C# or Delphi text that
 * is compared exactly, spacing included.
 */
using System.Linq;
using CellControls;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A small workbook defined as the ribbon's Variable and Function buttons define it: B1 = 3 a
    /// variable, B2 = B1*2 (shown 6) a function, and B3 (shown 9) a second function that uses both.
    /// </summary>
    [Collection("CellControls")]
    public class SourceGenTests
    {
        readonly Workbook book = new Application().Open(null);
        readonly CellDefs cd = new CellDefs();
        readonly Cell b2;

        public SourceGenTests()
        {
            book.ActiveSheet.get_Range("B1").Formula = "3";
            SetFormula("B2", 6, "=B1*2");
            // B1 is registered before B2 becomes a function, so cd.Cells[0] is B1 and cd.Cells[1]
            // is B2.
            Define("B1").Type = CellType.Var;
            b2 = Function("B2");
        }

        void SetFormula(string address, double shown, string formula)
        {
            Range cell = book.ActiveSheet.get_Range(address);
            // The value written first is the shown value that generated test code quotes, such as
            // 9 in MethodB3(3, 6, 9). The formula written after it is the one that gets
            // translated.
            cell.Value = shown;
            cell.Formula = formula;
        }

        Cell Define(string address)
        {
            return cd.AddCell(new Cell(book.ActiveSheet.get_Range(address)));
        }

        Cell Function(string address)
        {
            Cell cell = Define(address);
            cell.CreateFunction(book, cd);
            CellAnalysis.InitializeFunction((FunProps)cell.Props, book, cd);
            return cell;
        }

        Cell SecondFunction(string formula)
        {
            SetFormula("B3", 9, formula);
            return Function("B3");
        }

        [Fact]
        public void GenerateVBWritesTheFunctionOfItsArguments()
        {
            Assert.Equal("Function B2(B1)\nB2 = B1*2\nEnd Function\n\n", SourceGen.SourceGen.GenerateVB(book, (FunProps)b2.Props, cd));
        }

        [Fact]
        public void InitializeFunctionListsEachUsedCellOnceAndDefinesIt()
        {
            // In B1*B1+SUM(B2:C2), Flow is listed once despite two uses, and B2 and C2 come from
            // the range.
            cd.Cells[0].Props.Name = "Flow";
            FunProps props = (FunProps)SecondFunction("=B1*B1+SUM(B2:C2)").Props;
            // A second InitializeFunction adds no duplicate arguments or cells. The undefined C2
            // is added as a variable, giving B1 Var, B2 Fun, B3 Fun and C2 Var.
            CellAnalysis.InitializeFunction(props, book, cd);

            Assert.Equal(new[] { "Flow Sheet1!$B$1", "B2 Sheet1!$B$2", "C2 Sheet1!$C$2" },
                props.Arguments.Select(a => a.Name + " " + a.Reference));
            Assert.Equal(new[] { CellType.Var, CellType.Fun, CellType.Fun, CellType.Var }, cd.Cells.Select(c => c.Type).ToArray());
        }

        [Fact]
        public void VBAMethodListsTheTracedCellsBeforeTheFunction()
        {
            Cell b3 = SecondFunction("=B2+B1");
            // B1 appears as a comment with its value 3, B2's formula is repeated as an assignment,
            // and B3's result is assigned to the method name MethodB3. The cell's own Name stays
            // B3.
            Assert.Equal("Function MethodB3(B1, B2, B3)\n'Variable: B1 = 3 - \nB2 = B1*2\n\nMethodB3 = B2+B1\n\n\nEnd Function\n\n",
                SourceGen.SourceGen.Gen_VBA(b3, book, cd));
            Assert.Equal("B3", b3.Name);
        }

        [Fact]
        public void MethodsNameAnInputWithASpaceAsTheyDeclareIt()
        {
            // A name containing a space is written with an underscore, Flow_Rate, wherever each
            // language declares or uses it.
            cd.Cells[0].Props.Name = "Flow Rate";
            Cell b3 = SecondFunction("=B2+B1");
            Assert.Contains("\nB2 = Flow_Rate*2;", SourceGen.SourceGen.Gen_CSharp(b3, book, cd));
            Assert.Contains("input.Flow_Rate = 3;", SourceGen.SourceGen.Gen_CSharp_Struct(b3, book, cd));
            Assert.Contains("input.Flow_Rate := 3;", SourceGen.SourceGen.Gen_Delphi_Struct(b3, book, cd));
            Assert.StartsWith("Function MethodB3(Flow_Rate, B2, B3)\n", SourceGen.SourceGen.Gen_VBA(b3, book, cd));
        }

        /// <summary>
        /// Example mapping for C#: IF becomes inlineIf, '=' becomes '==', SUM(B1:B2) becomes
        /// (B1+B2), B1^2 becomes Power(B1, 2), PI() becomes Math.PI and SIN becomes Math.Sin.
        /// </summary>
        const string Formula = "=IF(B2=6,SUM(B1:B2),B1^2)*PI()+SIN(B1)";

        [Fact]
        public void CSharpMethodReturnsTheFunctionAndTestsItOnTheShownValues()
        {
            // The test method calls MethodB3 with the shown values 3, 6 and 9 in argument order.
            Assert.Equal("public bool MethodB3(double B1, double B2, double B3)\n{\n" +
                "//Variable: B1 = 3 - Sheet1!B1 \n//Function: B2 = 6 - \nB2 = B1*2;\n\n" +
                "//RETURN: B3 = 9 - \nreturn inlineIf(B2==6, (B1+B2), Power(B1, 2))*Math.PI+Math.Sin(B1);\n\n}\n\n" +
                "public bool test_MethodB3()\n{\n return MethodB3(3, 6, 9);\n}\n\n",
                SourceGen.SourceGen.Gen_CSharp(SecondFunction(Formula), book, cd));
        }

        [Fact]
        public void CSharpStructMethodSplitsInputsAndOutputs()
        {
            // Only the variable B1 goes into the inputs struct. B2 is a double output and B3 a
            // bool output, and the test sets input.B1 to 3 and compares B3 with its shown 9.
            Assert.Equal("public struct MethodB3_Inputs\n{                                      \n     public double B1;\n\n }\n" +
                "public struct MethodB3_Outputs\n{       \n    public double B2;\npublic bool B3;\n\n}\n\n" +
                "public MethodB3_Outputs MethodB3(MethodB3_Inputs input)\n{\n MethodB3_Outputs output = new MethodB3_Outputs();\n" +
                "//Variable: B1 = 3 - Sheet1!B1 \n//Function: B2 = 6 - Sheet1!B2 \noutput.B2 = B1*2;\n\n" +
                "//Function: B3 = 9 - Sheet1!B3 \noutput.B3 = inlineIf(B2==6, (B1+B2), Power(B1, 2))*Math.PI+Math.Sin(B1);\n\n\nreturn output;\n}\n\n" +
                "public bool test_MethodB3()\n{\nMethodB3_Inputs input = new MethodB3_Inputs();\ninput.B1 = 3;\n\n  return  MethodB3(input).B3==9;\n}\n\n",
                SourceGen.SourceGen.Gen_CSharp_Struct(SecondFunction(Formula), book, cd));
        }

        [Fact]
        public void CSharpStructTestComparesABooleanResultWithABooleanLiteral()
        {
            // When the shown value is true, the generated test compares with the literal true
            // instead of a number.
            Range b3 = book.ActiveSheet.get_Range("B3");
            b3.Value = true;
            b3.Formula = "=B2>B1";
            Assert.Contains("MethodB3(input).B3==true;", SourceGen.SourceGen.Gen_CSharp_Struct(Function("B3"), book, cd));
        }

        [Fact]
        public void DelphiMethodAssignsWithColonEquals()
        {
            // Delphi keeps '=' for comparison, PI and SIN as written, ':=' for assignment and
            // result:= in the test function.
            Assert.Equal("function MethodB3(B1, B2, B3 :double) : boolean;\nbegin\n" +
                "//Variable: B1 = 3 - Sheet1!B1 \n//Function: B2 = 6 - \nB2 := B1*2;\n\n" +
                "//Function: MethodB3 = 9 - \nMethodB3 := inlineIf(B2=6, (B1+B2), Power(B1, 2))*PI+SIN(B1);\n\n\nend;\n\n" +
                "function test_MethodB3():boolean;\nbegin\n result:= MethodB3(3, 6, 9);\nend;\n\n",
                SourceGen.SourceGen.Gen_Delphi(SecondFunction(Formula), book, cd));
        }

        [Fact]
        public void DelphiStructMethodSplitsInputsAndOutputs()
        {
            // The record version mirrors the C# struct one, with inputs set in a var block and the
            // output returned through result:=output.
            Assert.Equal("MethodB3_Inputs = record\n     B1: double;\n\n end;\nMethodB3_Outputs = record\n    B2: double;\nB3:boolean;\n\nend;\n\n" +
                "function MethodB3(input:MethodB3_Inputs) : MethodB3_Outputs;\nvar\noutput:MethodB3_Outputs;\nbegin\n" +
                "//Variable: B1 = 3 - Sheet1!B1 \n//Function: B2 = 6 - Sheet1!B2 \noutput.B2 := B1*2;\n\n" +
                "//Function: B3 = 9 - Sheet1!B3 \noutput.B3 := inlineIf(B2=6, (B1+B2), Power(B1, 2))*PI+SIN(B1);\n\n\n result:=output;\nend;\n\n" +
                "function test_MethodB3():boolean;\nvar\ninput:MethodB3_Inputs;\nbegin\n\ninput.B1 := 3;\n\n  result:=MethodB3(input).B3=9;\nend;\n\n",
                SourceGen.SourceGen.Gen_Delphi_Struct(SecondFunction(Formula), book, cd));
        }
    }
}
