/*
 * Tests ExcelParser by parsing formula text and turning the tree back into text.
 * Flatten.VBExpression rebuilds the expression and calls Ref to write each cell or range
 * reference. Flatten.PreFixNotation prints the tree's nesting, so precedence and associativity can
 * be read from it.
 */
using ExcelParser;
using Xunit;

namespace Tests
{
    [Collection("CellControls")]
    public class ParserTests
    {
        /// <summary>
        /// A range node has two cell children joined by ':'. A cell node's first three children are
        /// sheet, column and row, so an unqualified B1 prints as "!B1" and Sheet2!C4 as
        /// "Sheet2!C4", with any '$' dropped.
        /// </summary>
        static string Ref(PNode cell)
        {
            if (cell.token == ExcelParser.ExcelParser.PNCellRange)
                return Ref(cell.Nodes[0]) + ":" + Ref(cell.Nodes[1]);
            return cell.Nodes[0].text + "!" + cell.Nodes[1].text + cell.Nodes[2].text;
        }

        [Theory]
        [InlineData("=(B1+C1)/2-D1", " = (!B1+!C1)/2-!D1")]
        [InlineData("=ABS(B1)", " = ABS(!B1)")]
        [InlineData("=MAX(B1,Sheet2!C4,2.5)", " = MAX(!B1, Sheet2!C4, 2.5)")]
        [InlineData("=IF(B1>=2,-B1,B1^2)", " = IF(!B1>=2, -!B1, !B1^2)")]
        [InlineData("=SUM(B1:C3)*2", " = SUM(!B1:!C3)*2")]
        [InlineData("=$B$1+Sheet2!$C$2", " = !B1+Sheet2!C2")]
        [InlineData("=AB12*2", " = !AB12*2")]
        [InlineData("=SUM(AA1:AB2)", " = SUM(!AA1:!AB2)")]
        [InlineData("=SUM(Sheet2!B1:B3)", " = SUM(Sheet2!B1:!B3)")]
        [InlineData("=IF(B1>2,\"big\",\"small\")", " = IF(!B1>2, \"big\", \"small\")")]
        [InlineData("=B1+?", " = !B1+?")]
        public void ParsedFormulaFlattensBack(string formula, string expected)
        {
            Assert.Equal(expected, Flatten.VBExpression(ExcelParser.ExcelParser.ParseText(formula), Ref));
        }

        [Theory]
        [InlineData("=B1-C1-D1", "=(-(-(Cell(, B, 1), Cell(, C, 1)), Cell(, D, 1)))")]
        [InlineData("=B1+C1*D1", "=(+(Cell(, B, 1), *(Cell(, C, 1), Cell(, D, 1))))")]
        [InlineData("=-B1^2", "=(^(-(Cell(, B, 1)), 2))")]
        [InlineData("=B1*-2", "=(*(Cell(, B, 1), -(2)))")]
        [InlineData("=B1+C1>=D1", "=(>=(+(Cell(, B, 1), Cell(, C, 1)), Cell(, D, 1)))")]
        [InlineData("=B1<>C1", "=(<>(Cell(, B, 1), Cell(, C, 1)))")]
        [InlineData("=MAX(ABS(B1),C1)", "=(Function(MAX, ()(Parameters(Function(ABS, ()(Cell(, B, 1))), Cell(, C, 1)))))")]
        public void TreeFollowsPrecedenceAndAssociativity(string formula, string expected)
        {
            Assert.Equal(expected, Flatten.PreFixNotation(ExcelParser.ExcelParser.ParseText(formula)));
        }

        [Fact]
        public void CellAfterASpaceSpansOnlyItsReference()
        {
            const string formula = "=MAX(B1, C1)";
            // The path goes from the root '=' to the MAX function, then its '()' node, then
            // Parameters, then the second parameter, C1.
            PNode c1 = ExcelParser.ExcelParser.ParseText(formula).Nodes[0].Nodes[1].Nodes[0].Nodes[1];
            // The span from FullStartPos must leave out the space after the comma and give exactly
            // "C1".
            Assert.Equal("C1", formula.Substring(c1.FullStartPos(), c1.FullLength()));
        }
    }
}
