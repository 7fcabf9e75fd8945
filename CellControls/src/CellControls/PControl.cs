/*
 * A Grid base class that keeps the parse node it displays in ExcelNode and gives default
 * rendering: a centred, auto-sized Calibri 20 Label or TextBlock added to Children.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace CellControls
{
    public class PControl : Grid
    {
        public ExcelParser.PNode ExcelNode;

        public PControl()
            : base()
        {
        }

        public void RenderLabel(string acontent)
        {
            Label lblLabel = new Label();
            // NaN width and height mean auto size, so the label fits its content.
            lblLabel.Width = Double.NaN;
            lblLabel.Height = Double.NaN; 
            lblLabel.VerticalAlignment = VerticalAlignment.Center; 
            lblLabel.HorizontalAlignment = HorizontalAlignment.Center; 
            lblLabel.FontFamily = new System.Windows.Media.FontFamily("Calibri");
            lblLabel.FontSize = 20;
            lblLabel.Content = acontent; 
            Children.Add(lblLabel);
        }

        /// <summary>
        /// Default rendering, virtual so subclasses can replace it: shows the node flattened to
        /// prefix notation as plain text, and returns false in every case.
        /// </summary>
        public virtual bool ParseNode(ExcelParser.PNode aNode)
        {
            ExcelNode = aNode;
            TextBlock tblNode = new TextBlock();
            tblNode.Width = Double.NaN;
            tblNode.Height = Double.NaN;
            tblNode.VerticalAlignment = VerticalAlignment.Center;
            tblNode.HorizontalAlignment = HorizontalAlignment.Center;
            tblNode.FontFamily = new System.Windows.Media.FontFamily("Calibri");
            tblNode.FontSize = 20;
            tblNode.Text = ExcelParser.Flatten.PreFixNotation(aNode);
            Children.Add(tblNode);
            return false;
        }
    }
}
