/*
 * Seven 1×1 bitmaps serve as the ribbon's images, each created once and shared.
 */
using System.Drawing;

namespace ExcelAddIn1 {
    /// <summary>
    /// The ribbon's images, blank placeholders.
    /// </summary>
    internal static class Resources {
        internal static readonly Bitmap Database = new Bitmap(1, 1), Register = new Bitmap(1, 1),
            _06_calculator_48 = new Bitmap(1, 1), Icon = new Bitmap(1, 1), Tree = new Bitmap(1, 1),
            _08_settings_48 = new Bitmap(1, 1), Settings = new Bitmap(1, 1);
    }
}
