// Stands in for the parts of Excel's Workbook that the add-in keeps in it: the VBA project and the
// custom XML parts, the latter read from the .xlsx with the sheets.
using System.IO;
using DocumentFormat.OpenXml.Packaging;

namespace Microsoft.Office.Interop.Excel
{
    public partial class Workbook
    {
        public Microsoft.Vbe.Interop.VBProject VBProject { get; } = new Microsoft.Vbe.Interop.VBProject();
        public Microsoft.Office.Core.CustomXMLParts CustomXMLParts { get; } = new Microsoft.Office.Core.CustomXMLParts();

        void LoadParts(WorkbookPart part)
        {
            foreach (CustomXmlPart xml in part.CustomXmlParts)
                using (StreamReader reader = new StreamReader(xml.GetStream()))
                    CustomXMLParts.Add(reader.ReadToEnd());
        }
    }
}
