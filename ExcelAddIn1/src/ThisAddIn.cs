using System;
using Microsoft.Office.Tools.Ribbon;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1 {
    /// <summary>
    /// The add-in as Excel loads it: the host gives it its Application, starts it and asks it for
    /// its ribbon.
    /// </summary>
    public partial class ThisAddIn : Microsoft.Office.Tools.AddInBase {
        public Excel.Application Application;

        public ThisAddIn(Excel.Application application) {
            Application = application;
            Globals.ThisAddIn = this;
            this.Startup += new EventHandler(ThisAddIn_Startup);
        }

        private void ThisAddIn_Startup(object sender, EventArgs e) {
        }

        protected override RibbonBase[] CreateRibbonObjects() {
            return new RibbonBase[] { new ExcelRibbon() };
        }
    }

    internal static class Globals {
        internal static ThisAddIn ThisAddIn;
        internal static readonly Microsoft.Office.Tools.Factory Factory = new Microsoft.Office.Tools.Factory();
    }
}
