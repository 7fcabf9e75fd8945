/*
 * Shows an IF call as its name label over up to three rows: the condition, the true branch and,
 * when present, the false branch. All three are taken from the arguments inside the call's
 * brackets.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ExcelParser;

namespace CellControls {
	public partial class PCIfFun : PControl {
		public PCIfFun() {
			this.InitializeComponent();
		}

		/// <summary>
		/// The wrapper is indented 50 pixels and placed at the fixed row index given.
		/// </summary>
		private void addRow(FrameworkElement aControl, int arow) {
			Grid gap = new Grid();
			gap.Children.Add(aControl);
			gap.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			gap.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			gap.Margin = new Thickness(50, 5, 0, 5);
			gap.Width = double.NaN;
			gap.Height = double.NaN;
			Children.Add(gap);
			Grid.SetRow(gap, arow);
		}

		private Label addLabel(string aContent) {
			Label label = new Label();
			label.Width = double.NaN;
			label.Height = double.NaN;
			label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			label.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			label.FontFamily = funname.FontFamily;
			label.FontSize = 20;
			label.Margin = new Thickness(5, 5, 0, 5);
			Children.Add(label);
			label.Content = aContent;
			Grid.SetRow(label, RowDefinitions.Count - 1);
			return label;

		}

		public override bool ParseNode( ExcelParser.PNode aNode) {
			// ExcelNode is not set here; RenderNode assigns it after this call returns.
			funname.Content = aNode.Nodes[0].text;
			addRow(CellControls.WPFRender.RenderNode(aNode.Nodes[1].Nodes[0].Nodes[0]), 0);
			addRow(CellControls.WPFRender.RenderNode(aNode.Nodes[1].Nodes[0].Nodes[1]), 1);
			// The third argument is optional, so an IF with two arguments gets two rows.
			if (aNode.Nodes[1].Nodes[0].Nodes.Count > 2) {
				addRow(CellControls.WPFRender.RenderNode(aNode.Nodes[1].Nodes[0].Nodes[2]), 2);
			}
			return true;
		}
	}
}
