/*
 * Displays one parsed spreadsheet cell as a bordered box showing its value, reference and
 * description, and animates it between an expanded and a contracted size. ParseNode fills the
 * three text blocks from a node's children and colour. Each property setter then re-measures the
 * control through isinit and pins the result with assignsize. isinit lays the control out with the
 * extra text blocks shown and then hidden, and stores those heights and widths both in plain
 * properties and in four dependency properties. AniExpand and AniContract toggle visibility first
 * and then hand the sizing over to the shared Animator.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using ExcelParser;
using System.Windows.Media;
using System.Drawing.Imaging;
using System.Windows.Interop;
using GridAnimation;




namespace CellControls
{
    public struct Argument
    {
        public string Name;
        public string Reference;
    }

    public enum CellType { Undef, Const, Var, Fun, Assert, Bind };

    /// <summary>
    /// Interaction logic for CellGrid.xaml
    /// </summary>
    public partial class CellGrid : PControl
    { 
        #region default

        /// <summary>
        /// These are registered on CellGrid so the measured expanded and contracted sizes can be
        /// read or bound like any other dependency property. Only isinit writes them.
        /// </summary>
        public static readonly DependencyProperty EWidth = DependencyProperty.Register("EWidth", typeof(double), typeof(CellGrid));
        public static readonly DependencyProperty EHeight = DependencyProperty.Register("EHeight", typeof(double), typeof(CellGrid));
        public static readonly DependencyProperty CWidth = DependencyProperty.Register("CWidth", typeof(double), typeof(CellGrid));
        public static readonly DependencyProperty CHeight = DependencyProperty.Register("CHeight", typeof(double), typeof(CellGrid));

        /// <summary>
        /// Stays NaN until isinit has measured the control once.
        /// </summary>
        private double exw = double.NaN;

        public double ExpandedWidth
        {
            get { return exw; }
            set { exw = value; }
        }
        private double exh = double.NaN;

        public double ExpandedHeight
        {
            get { return exh; }
            set { exh = value; }
        }

        /// <summary>
        /// Width and Height are set to NaN first so that UpdateLayout sizes the control to its
        /// content rather than to a pinned size. The saved visibility flags and size are restored
        /// at the end, so measuring leaves no visible change.
        /// </summary>
        private void isinit(object sender, EventArgs e)
        {
            try
            {
                WPFRender.InitCell(ExcelNode);
                // These are read before the text blocks are forced visible, because NameVisible
                // and ValueVisible report the current Visibility of those blocks.
                var wasNameVisible = NameVisible; var wasValueVisible = ValueVisible;
                var h = Height;var w = Width;
                Height = double.NaN;Width = double.NaN;
                txt_CellName.Visibility = Visibility.Visible;txt_CellValue.Visibility = Visibility.Visible;
                // Each UpdateLayout forces a synchronous measure and arrange, so the ActualHeight
                // or ActualWidth read next reflects the visibility just set.
                UpdateLayout();
                var h2 = ActualHeight;
                ExpandedHeight = h2;
                SetValue(EHeight, h2);
                txt_CellName.Visibility = Visibility.Hidden;
                txt_CellValue.Visibility = Visibility.Hidden;
                UpdateLayout();
                SetValue(CHeight, ActualHeight);
                txt_CellName.Visibility = Visibility.Visible;
                txt_CellValue.Visibility = Visibility.Visible;
                UpdateLayout();
                var w2 = ActualWidth;
                ExpandedWidth = w2;
                SetValue(EWidth, w2);
                txt_CellName.Visibility = Visibility.Hidden;
                txt_CellValue.Visibility = Visibility.Hidden;
                UpdateLayout();
                SetValue(CWidth, ActualWidth);

                // Restores the caller's visibility by setting the blocks directly rather than
                // through NameVisible and ValueVisible, whose setters would call isinit again.
                if(wasNameVisible)
                    txt_CellName.Visibility = Visibility.Visible;
                else
                    txt_CellName.Visibility = Visibility.Hidden;
                if (wasValueVisible)
                    txt_CellValue.Visibility = Visibility.Visible;
                else
                    txt_CellValue.Visibility = Visibility.Hidden;
                Height = h;Width = w;
            }
            catch(Exception) {}
        }

        #endregion
             
        public CellGrid()
        {
            InitializeComponent();
            // Measuring waits for Loaded because ActualWidth and ActualHeight only have meaningful
            // values once the control is in a visual tree.
            Loaded += isinit;
        }

        /// <summary>
        /// Pins the current rendered size as the explicit Width and Height, which later gives
        /// Animator numeric starting values instead of NaN.
        /// </summary>
        public void assignsize()
        {
            Height = ActualHeight;
            Width = ActualWidth;
        }

        /// <summary>
        /// The text blocks are made visible before AniSize runs, so the NaN end size is resolved by
        /// measuring the control with its full content. The start is the size on screen before that
        /// change.
        /// </summary>
        public void AniExpand(double Delay, FrameworkElement aParent)
        {
            var w = ActualWidth;
            var h = ActualHeight;
            NameVisible = true;ValueVisible = true;
            Animator.AniSize(this, w, h, double.NaN, double.NaN, Delay, aParent);
        }

        /// <summary>
        /// The blocks are hidden first. The start size is the current Width and Height, which the
        /// visibility setters have just pinned through assignsize.
        /// </summary>
        public void AniContract(double Delay, FrameworkElement aParent)
        {
            NameVisible = false;ValueVisible = false;
            Animator.AniSize(this, double.NaN, double.NaN, Delay, aParent);
        }

        /// <summary>
        /// Child 1 and child 2 are joined into the reference, so "AB" and "12" give "AB12". Child 3
        /// is the value, and every non-empty child from index 4 on becomes one line of the
        /// description. A node with three or fewer children shows "Cell" as its value and hides
        /// both value and description.
        /// </summary>
        public override bool ParseNode(PNode aNode)
        {
            ExcelNode = aNode;

            CellRef = aNode.Nodes[1].text + aNode.Nodes[2].text;
            CellValue = aNode.Nodes.Count <= 3 ? "Cell" : aNode.Nodes[3].text;
            // A colour node sets the border colour. Pure black hides the border instead of drawing
            // it.
            if (aNode is PColorNode)
            {
                var aColor = ((PColorNode)aNode).Color;
                Color aC = System.Windows.Media.Color.FromArgb(aColor.A, aColor.R, aColor.G, aColor.B);
                if (aC != Colors.Black)
                    border1.BorderBrush = new SolidColorBrush(aC);
                else
                    border1.Visibility = Visibility.Hidden;

            }
            CellName = "";
            // Empty children are skipped, so children "Total", "" and "Net" give the two-line
            // description "Total\r\nNet".
            for (int i = 4; i < aNode.Nodes.Count(); i++)
                if (aNode.Nodes[i].text != "")
                {
                    if (CellName != "") CellName += "\r\n";
                    CellName += aNode.Nodes[i].text;
                }
            // Visibility follows only the first description child, so a description whose first
            // child is empty stays hidden even when later children have text.
            if (aNode.Nodes.Count > 3)
            {
                NameVisible = aNode.Nodes.Count > 4 && aNode.Nodes[4].text != "";
                ValueVisible = aNode.Nodes[3].text != "";
            }
            else
            {
                NameVisible = false ;
                ValueVisible = false ;
            }
            // The property setters above each pinned a size through assignsize. Resetting to NaN
            // lets the control size itself to its final content again.
            Width = double.NaN;
            Height = double.NaN;
            Margin = new Thickness(5, 5, 5, 5);
            VerticalAlignment = System.Windows.VerticalAlignment.Center;
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            return true;
        }

        #region Props

        #region Value

        [Description("Name/Description of Cell")]
        [Category("Common")]
        [DefaultValue(typeof(string), "Cell")]
        public string CellName
        {
            get { return txt_CellName.Text; }
            set { txt_CellName.Text = value; isinit(this, null); assignsize(); }
        }
        [Description("Value of Cell")]
        [Category("Common")]
        [DefaultValue(typeof(string), "=0")]
        public string CellValue
        {
            // Once a node is assigned, the value comes from the node's child 3 rather than from
            // the text block. It falls back to "Cell" for nodes with fewer than four children.
            get { return ExcelNode!=null?(ExcelNode.Nodes.Count>=4?ExcelNode.Nodes[3].text:"Cell"):txt_CellValue.Text; }
            // With a node assigned, the incoming value is ignored and the text block is reloaded
            // from the node. The old text is kept when the node has three or fewer children.
            set { if(ExcelNode!=null) txt_CellValue.Text = ExcelNode.Nodes.Count <=3?txt_CellValue.Text:ExcelNode.Nodes[3].text; else txt_CellValue.Text = value; isinit(this, null); assignsize(); }
        }
        [Description("Cell Reference")]
        [Category("Common")]
        [DefaultValue(typeof(string), "AB12")]
        public string CellRef
        {
            get { return txt_CellRef.Text; }
            set { txt_CellRef.Text = value; isinit(this, null); assignsize(); }
        }

        [Description("Value Visible")]
        [Category("Common")]
        [DefaultValue(typeof(bool), "true")]
        public bool ValueVisible
        {
            // Hidden counts as not visible. The setter never uses Collapsed, so Visible and Hidden
            // are the only states it produces.
            get { return txt_CellValue.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                if (value) txt_CellValue.Visibility = Visibility.Visible;
                else txt_CellValue.Visibility = Visibility.Hidden;
                isinit(this, null); assignsize();
            }
        }
        [Description("Cell Visible")]
        [Category("Common")]
        [DefaultValue(typeof(bool), "true")]
        public bool NameVisible
        {
            get { return txt_CellName.Visibility == System.Windows.Visibility.Visible; }
            set
            {
                if (value) txt_CellName.Visibility = Visibility.Visible;
                else txt_CellName.Visibility = Visibility.Hidden;
                isinit(this, null); assignsize();
            }
        }

        #endregion
        #endregion
    }
}
