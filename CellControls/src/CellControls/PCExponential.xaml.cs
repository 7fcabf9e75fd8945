/*
 * Draws a power: the base (first child) goes into g2 and the exponent (second child) into g1, and
 * both hosts are then sized to their content.
 */
using System.Windows;
using System.Windows.Controls;
using ExcelParser;


namespace CellControls {
	public partial class PCExponential : PControl {
		public PCExponential() {
			this.InitializeComponent();
		}

		public override bool ParseNode( ExcelParser.PNode aNode) {
			g2.Children.Add(WPFRender.RenderNode(aNode.Nodes[0]));
			g1.Children.Add(CellControls.WPFRender.RenderNode(aNode.Nodes[1]));
			g2.Width = double.NaN;
			g2.Height = double.NaN;
			g1.Width = double.NaN;
			g1.Height = double.NaN;
			return true;
		}
	}
}
