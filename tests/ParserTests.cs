using ExcelParser;
using Xunit;

namespace Tests
{
    [Collection("CellControls")]
    public class ParserTests
    {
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
        public void ParsedFormulaFlattensBack(string formula, string expected)
        {
            Assert.Equal(expected, Flatten.VBExpression(ExcelParser.ExcelParser.ParseText(formula), Ref));
        }
    }
}
