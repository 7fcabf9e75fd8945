/*
 * Renders a function call as a name header with one row per argument, each argument drawn through
 * WPFRender.RenderNode. When the static fCD definitions are set, bracketed arguments also get a
 * small name label taken from the matching function's argument list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ExcelParser;
using static ExcelParser.ExcelParser;

namespace CellControls {
	public partial class PCFunction : PControl {
		public static CellDefs fCD;

		public PCFunction() {
			this.InitializeComponent();
		}

		/// <summary>
		/// Every call adds a new auto-height row and puts the wrapped control in column 1; gap
		/// widens the left margin from 5 to 32 to indent arguments.
		/// </summary>
		private void addRow(FrameworkElement aControl, bool gap) {
			RowDefinition newRow = new RowDefinition();
			newRow.Height = GridLength.Auto;
			RowDefinitions.Add(newRow);
			Grid grid = new Grid();
			grid.Children.Add(aControl);
			grid.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			if (gap) {
				grid.Margin = new Thickness(32, 5, 5, 5);
			} else {
				grid.Margin = new Thickness(5, 5, 5, 5);
			}
			grid.Width = double.NaN;
			grid.Height = double.NaN;
			Children.Add(grid);
			Grid.SetRow(grid, RowDefinitions.Count - 1);
			Grid.SetColumn(grid, 1);
		}

		/// <summary>
		/// Places the label in the current last row, so a call right after addRow puts it in that
		/// argument's row.
		/// </summary>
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
			Grid.SetColumn(label, 1);
            return label;

		}

		private TextBlock addArgLabel(string aContent) {
			TextBlock label = new TextBlock();
			label.Width = double.NaN;
			label.Height = double.NaN;
			label.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			label.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
			label.FontFamily = funname.FontFamily;
			label.FontSize = 12;
			label.Margin = new Thickness(5, 5, 0, 5);
			label.Text = aContent.Replace("_"," ");
			addRow(label,false);
			Grid.SetColumn((UIElement)label.Parent, 1);
			Grid.SetColumnSpan((UIElement)label.Parent, 2);
			return label;
		}

		public override bool ParseNode( ExcelParser.PNode aNode) {
			ExcelNode = aNode;
			if (aNode.token == PNUnary) {
				funname.Text = aNode.text;
				addRow(CellControls.WPFRender.RenderNode(aNode.Nodes[0]),false);
				return true;
			} else {
				funname.Text = aNode.Nodes[0].text.Replace("_"," ");
			}

			Cell c = null;
			FunProps cprop = null;

			if (fCD != null) {
				// Names are compared with underscores treated as spaces, and the first match wins.
				// Its Props must be FunProps, or the cast throws.
				c = fCD.Cells.Where(f => f.Name.Replace("_", " ") == funname.Text.Replace("_", " ")).FirstOrDefault();
				if (c != null) cprop = (FunProps)c.Props;
			}

			// With several top-level children, each becomes an indented row with a bullet and no
			// name label.
			if (aNode.Nodes[1].Nodes.Count > 1) {
				for (int i = 0; i < aNode.Nodes[1].Nodes.Count; i++) {
					addRow(CellControls.WPFRender.RenderNode(aNode.Nodes[1].Nodes[i]), true);
					addLabel("●");
				}
			} else {
				bool gap = false;
				// A single argument, or a node that is not a bracket list, goes in one unindented
				// row; otherwise each bracketed argument gets its own row.
				if (aNode.Nodes[1].Nodes[0].Nodes.Count == 1 || aNode.Nodes[1].Nodes[0].token != PNParam)
					addRow(CellControls.WPFRender.RenderNode(aNode.Nodes[1]), gap);
				else {
					for (int i = 0; i < aNode.Nodes[1].Nodes[0].Nodes.Count; i++) {
						// Labels cover only the defined arguments: with one definition and
						// arguments A1 and B2, only A1 is labelled.
						if (cprop != null && i < cprop.Arguments.Count)
							addArgLabel(cprop.Arguments[i].Name);
						addRow(CellControls.WPFRender.RenderNode(aNode.Nodes[1].Nodes[0].Nodes[i]), true);
						addLabel("●");
					}
				}
			}
			return true;
		}
	}
}
