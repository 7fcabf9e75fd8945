/*
 * Lays out operand chains, ranges and bracketed groups as a single row of auto-width columns. Each
 * child is rendered through WPFRender.RenderNode and placed left to right in the order it was
 * added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ExcelParser;
using static ExcelParser.ExcelParser;

namespace CellControls {
	public partial class PCExpression : PControl {
		public PCExpression() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Each call appends one column and puts the control in it, so column order always equals
		/// call order.
		/// </summary>
		private void addCol(FrameworkElement aControl) {
			ColumnDefinition newCol = new ColumnDefinition();
			newCol.Width = new GridLength(1, GridUnitType.Auto);
			ColumnDefinitions.Add(newCol);
			aControl.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			aControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			Children.Add(aControl);
            Grid.SetColumn(aControl, ColumnDefinitions.Count - 1);
		}

		private Label getLabel(String aContent) {
			Label label = new Label();
			label.Width = double.NaN;
			label.Height = double.NaN;
			label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			label.FontFamily = new System.Windows.Media.FontFamily("Calibri");
			label.FontSize = 20;
			label.Content = aContent;
			return label;
		}

		public override bool ParseNode( ExcelParser.PNode aNode) {
			ExcelNode = aNode;
			// An expression node only wraps its value, so its child is rendered in its place.
			if (aNode.token == PNExpression) {
				return(ParseNode(aNode.Nodes[0]));
			}
			ColumnDefinitions.Clear();
            String s = aNode.text;
            if (s == "*") s = "×";
			// The operator label goes only between operands: children A, B and C with text "+"
			// give five columns, A + B + C.
			for (int f = 0; f < aNode.Nodes.Count; f++) {
				if (f != 0)
					addCol(getLabel(s));
				addCol(CellControls.WPFRender.RenderNode(aNode.Nodes[f]));
			}
			return true;
		}

		public bool ParseRange( ExcelParser.PNode aNode) {
			ExcelNode = aNode;
			ColumnDefinitions.Clear();
			addCol(CellControls.WPFRender.RenderNode(aNode.Nodes[0]));
			// Range endpoints are joined by arrows, so two children give A1 → B2 in three columns.
			for (int f = 1; f < aNode.Nodes.Count; f++) {
				addCol(getLabel("→"));
				addCol(CellControls.WPFRender.RenderNode(aNode.Nodes[f]));
			}

			return true;
		}

		public bool ParseBrack( ExcelParser.PNode aNode) {
			ExcelNode = aNode;
			if (aNode.token == PNExpression) {
				return(ParseNode(aNode.Nodes[0]));
			}
			ColumnDefinitions.Clear();
			addCol(getLabel("("));
			for (int f = 0; f < aNode.Nodes.Count; f++) {
				addCol(CellControls.WPFRender.RenderNode(aNode.Nodes[f]));
			}
			addCol(getLabel(")"));
			return true;
		}
	}
}
