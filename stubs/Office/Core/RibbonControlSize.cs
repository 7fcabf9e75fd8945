// Stands in for Office.Core's size of a ribbon control.
namespace Microsoft.Office.Core {
    public enum RibbonControlSize { RibbonControlSizeLarge }
}
