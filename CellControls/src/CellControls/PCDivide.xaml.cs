/*
 * Lays out a division node. ParseNode renders the left operand into grid1 and the right operand
 * into grid2, both declared in the markup. Each side goes through WPFRender.RenderNode, so either
 * side can itself be any nested block.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ExcelParser;


namespace CellControls {
	public partial class PCDivide : PControl {

		public PCDivide() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Wraps the control in an auto-sized Grid with 5-pixel top and bottom margins, then places
		/// that wrapper, not the control itself, in row arow.
		/// </summary>
		private void addRow(FrameworkElement aControl, int arow) {
			Grid gap = new Grid();
			gap.Children.Add(aControl);
			gap.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			gap.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			gap.Margin = new Thickness(0, 5, 0, 5);
			gap.Width = double.NaN;
			gap.Height = double.NaN;
			Children.Add(gap);
            Grid.SetRow(gap, arow);
        }

        private Label addLabel(string aContent)
        {
            Label label = new Label();
            label.Width = double.NaN;
            label.Height = double.NaN;
            label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            label.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            label.FontFamily = new System.Windows.Media.FontFamily("Calibri");
            label.FontSize = 20;
            label.Margin = new Thickness(5, 5, 0, 5);
            Children.Add(label);
            label.Content = aContent;
            Grid.SetRow(label, RowDefinitions.Count - 1);
            return label;
        }

		public override bool ParseNode( ExcelParser.PNode aNode) {
			// Stored so that a click on this block reports the division node.
			ExcelNode = aNode;
			PControl cont = CellControls.WPFRender.RenderNode(aNode.Nodes[0]);
			grid1.Children.Add(cont);
			cont = CellControls.WPFRender.RenderNode(aNode.Nodes[1]);
			grid2.Children.Add(cont);
			return true;
		}
	}
}
