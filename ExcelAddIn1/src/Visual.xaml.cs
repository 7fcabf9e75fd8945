using System.Windows.Controls;

namespace ExcelAddIn1 {
    /// <summary>
    /// The formula view: the equation box, the three mark buttons and the area holding the rendered
    /// formula.
    /// </summary>
    public partial class Visual : UserControl {
        public Visual() {
            InitializeComponent();
        }
    }
}
