// Stands in for Excel's Workbook: its worksheets and active sheet, read from an .xlsx file through
// DocumentFormat.OpenXml (each cell's formula and value; there is no formula engine).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace Microsoft.Office.Interop.Excel
{
    public partial class Workbook
    {
        public Application Application { get; }
        /// <summary>
        /// In this stub this is a plain zero-based list, whereas Excel's Worksheets collection is
        /// indexed from 1.
        /// </summary>
        public List<Worksheet> Worksheets { get; } = new List<Worksheet>();
        public Worksheet ActiveSheet { get; internal set; }

        internal Workbook(Application application, string path)
        {
            Application = application;
            if (path == null)
                Worksheets.Add(new Worksheet(this, "Sheet1"));
            else
                Load(path);
            // This stub always activates the first sheet, whereas Excel opens a file on the sheet
            // that was active when it was saved.
            ActiveSheet = Worksheets[0];
        }

        void Load(string path)
        {
            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(path, false))
            {
                WorkbookPart part = doc.WorkbookPart;
                LoadParts(part);
                List<string> shared = part.SharedStringTablePart?.SharedStringTable.Elements<X.SharedStringItem>().Select(s => s.InnerText).ToList();
                foreach (X.Sheet xs in part.Workbook.Sheets.Elements<X.Sheet>())
                {
                    Worksheet sheet = new Worksheet(this, xs.Name);
                    Worksheets.Add(sheet);
                    X.Worksheet xw = ((WorksheetPart)part.GetPartById(xs.Id)).Worksheet;
                    foreach (X.Cell xc in xw.Descendants<X.Cell>())
                    {
                        Range cell = sheet.get_Range(xc.CellReference.Value);
                        string v = xc.CellValue?.Text;
                        X.CellValues? type = xc.DataType?.Value;
                        if (xc.InlineString != null)
                            cell.Value = xc.InlineString.InnerText;
                        else if (v == null)
                            cell.Value = null;
                        else if (type == X.CellValues.SharedString)
                            cell.Value = shared[int.Parse(v)];
                        else if (type == X.CellValues.Boolean)
                            cell.Value = v == "1";
                        else if (type == X.CellValues.String || type == X.CellValues.Error)
                            cell.Value = v;
                        else
                            cell.Value = double.Parse(v, CultureInfo.InvariantCulture);
                        if (!string.IsNullOrEmpty(xc.CellFormula?.Text))
                            sheet.Cell(cell.Row, cell.Column).Formula = "=" + xc.CellFormula.Text;
                    }
                }
            }
        }
    }
}
