// Stands in for the VSTO runtime's add-in base: the host starts the add-in (raising Startup) and
// asks it for its ribbons.
using System;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools {
    public class AddInBase {
        public event EventHandler Startup;

        /// <summary>Overridden by the add-in to create its ribbons.</summary>
        protected virtual RibbonBase[] CreateRibbonObjects() => new RibbonBase[0];

        /// <summary>What the host does when it loads the add-in.</summary>
        public RibbonBase[] Start() {
            Startup?.Invoke(this, EventArgs.Empty);
            return CreateRibbonObjects();
        }
    }

    public class Factory {
        readonly RibbonFactory ribbonFactory = new RibbonFactory();
        public RibbonFactory GetRibbonFactory() => ribbonFactory;
    }
}
