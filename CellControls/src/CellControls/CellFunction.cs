using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace CellControls
{
    public partial class CellAnalysis
    {
        /// <summary>
        /// Reads and parses the function cell's formula and lists, once each, the cells it uses as
        /// its arguments, each named after its definition and referred to as "Sheet!$C$R".
        /// </summary>
        public static void InitializeFunction(FunProps props, Excel.Workbook book, CellDefs global)
        {
            Excel.Worksheet homesheet = props.parent.CellRef.Worksheet;
            props.Formula = props.parent.CellRef.Formula;
            props.Tree = ExcelTools.initializeCells(ExcelParser.ExcelParser.ParseText(props.Formula), book, homesheet);
            props.Arguments.Clear();
            foreach (Cell cell in ScanForCells(props.Tree, global, book, homesheet))
            {
                string reference = cell.Worksheet + "!" + cell.Ref;
                if (!props.Arguments.Any(a => a.Reference == reference))
                    props.Arguments.Add(new Argument { Name = cell.Name, Reference = reference });
            }
        }

        /// <summary>
        /// The definition held for the range, or a new one of the given type when there is none.
        /// </summary>
        public static Cell CheckGlobal(Excel.Range aRange, CellDefs global, CellType aType)
        {
            Cell cell = global.GetCell(aRange);
            if (cell == null)
            {
                cell = global.AddCell(new Cell(aRange));
                cell.Type = aType;
            }
            return cell;
        }
    }
}
