// Stands in for Excel's Application object: the active workbook, sheet and cell, opening a
// workbook from an .xlsx file, and the workbook and selection events. There is no VBA engine.
using System;

namespace Microsoft.Office.Interop.Excel
{
    public partial class Application
    {
        public Workbook ActiveWorkbook { get; private set; }
        public Worksheet ActiveSheet { get { return ActiveWorkbook?.ActiveSheet; } }
        public Range ActiveCell { get { return ActiveSheet?.Selection; } }

        public event Action<Workbook> WorkbookOpen;
        public event Action<Workbook> WorkbookActivate;
        public event Action<Worksheet, Range> SheetSelectionChange;

        /// <summary>
        /// Opens the .xlsx at path, or a new book with one empty Sheet1 when path is null, makes it
        /// the active workbook and raises WorkbookOpen and WorkbookActivate.
        /// </summary>
        public Workbook Open(string path)
        {
            ActiveWorkbook = new Workbook(this, path);
            WorkbookOpen?.Invoke(ActiveWorkbook);
            WorkbookActivate?.Invoke(ActiveWorkbook);
            return ActiveWorkbook;
        }

        public object Run(string macro)
        {
            throw new NotSupportedException("No VBA engine to run " + macro);
        }

        internal void SelectionChanged(Worksheet sheet, Range target)
        {
            SheetSelectionChange?.Invoke(sheet, target);
        }
    }

    public class Window
    {
    }
}
