/*
 * Shows a parse node as a bracketed group. A PNExpression node is handed on to ParseNode with its
 * first child. Any other node has the element that WPFRender.RenderNode builds for its first child
 * placed in a centred inner grid, and showBraces decides whether label1 and label2 appear.
 */
using System.Windows.Controls;
using System.Windows;

namespace CellControls
{
    public partial class PCBrackets : PControl
    {
        public PCBrackets() : base()
        {
          InitializeComponent();
        }

        public bool ParseBrack(ExcelParser.PNode aNode, bool showBraces)
        {
            ExcelNode = aNode;

            if (aNode.token == ExcelParser.ExcelParser.PNExpression)
            {
                return ParseNode(aNode.Nodes[0]);
            }
            else
            {
                this.ColumnDefinitions.Clear();
                Grid gridB = new Grid();
                // Inserting at index 0 puts the new grid ahead of any children already present, so
                // with equal ZIndex those children are drawn over it.
                this.Children.Insert(0, gridB);
                gridB.Margin = new Thickness(10, 10, 10, 10);
                gridB.HorizontalAlignment = HorizontalAlignment.Center;
                gridB.VerticalAlignment = VerticalAlignment.Center;
                gridB.Children.Add(WPFRender.RenderNode(aNode.Nodes[0]));
                if (showBraces)
                {
                    label1.Visibility = Visibility.Visible;
                    label2.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden keeps the labels' layout space, so the control's size doesn't change
                    // with showBraces.
                    label1.Visibility = Visibility.Hidden;
                    label2.Visibility = Visibility.Hidden;
                };
                return true;
            };
        }
    }
}
