/*
 * Wraps a parsed expression node that belongs to an Excel cell and keeps the worksheet range
 * alongside it. The constructor takes over an existing node's children and position data. After
 * that, Value and Name live in child slots 3 and 4, padded with empty nodes when needed. init
 * fills Value from the cell and Name from a neighbouring label cell, while initOffset appends the
 * text of another cell as a further child.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    public class PCellNode : ExcelParser.PColorNode
    {
        public Excel.Range Cell;

        /// <summary>
        /// Stored as the fifth child; reading returns an empty string until at least five children
        /// exist, and setting pads with empty nodes first.
        /// </summary>
        public string Name
        {
            get {
                if (Nodes.Count < 5) return "";
                return Nodes[4].text; 
            }
            set
            {
                while (Nodes.Count < 5)
                    Nodes.Add(new ExcelParser.PNode(this, "", 0, 0)); 
                Nodes[4].text = value; 
            }
        }

        public string Value 
        { 
            get {
                if (Nodes.Count < 4) return ""; 
                return Nodes[3].text; 
            } 
            set { 
                while (Nodes.Count < 4)
                    Nodes.Add(new ExcelParser.PNode(this, "", 0, 0)); 
                Nodes[3].text = value; 
            } 
        }

        public int Row { get { return Cell.Row;  } }
        public int Col { get { return Cell.Column; } }


        /// <summary>
        /// Children are moved, not shared: each is reparented to this node and its slot in Child is
        /// set to null, so Child keeps its count but no longer holds them.
        /// </summary>
        public PCellNode(ExcelParser.PNode Child, Excel.Range aRange)
        {
          for (int i = 0; i < Child.Nodes.Count; i++) 
            { Nodes.Add(Child.Nodes[i]); Nodes[i].Parent = this; Child.Nodes[i] = null; }
          Parent = Child.Parent;
          Cell = aRange;
          this.token = Child.token;
          this.text = Child.text;
          this.StartPos = Child.StartPos;
          this.FinishPos = Child.FinishPos;
        }

        /// <summary>
        /// Pads to five children so the offset text lands in slot 5 or later. A target at row or
        /// column 0 or below adds nothing, e.g. Row 3 with VOffset -3. Any exception from the
        /// worksheet is swallowed.
        /// </summary>
        public void initOffset(int HOffset, int VOffset)
        {
          try{
            while (Nodes.Count < 5)
                Nodes.Add(new ExcelParser.PNode(this, "", 0, 0));
            if ((Row + VOffset) > 0 && (Col + HOffset) > 0)
                Nodes.Add(new ExcelParser.PNode(this, ((Excel.Range)Cell.Worksheet.Cells[Row + VOffset, Col + HOffset]).Text, 0, 0));
          } catch(Exception){
          }
        }

        public void init(bool hname, int aLRUD)
        {
            if (hname)
            {
                dynamic myValue = ((Excel.Range)Cell.Worksheet.Cells[Row, Col]).get_Value(System.Reflection.Missing.Value);
                // A null cell value stays null; any other value, such as a date, is written as text.
                if (myValue is double) Value = ((double)myValue).ToString();
                else if (myValue is bool) Value = ((bool)myValue).ToString();
                else Value = myValue == null ? null : myValue.ToString();
                // aLRUD picks the label cell: 0 left, 1 right, 2 above, 3 below. Any other value,
                // or a label left of column 1 or above row 1, leaves Name unchanged.
                switch (aLRUD)
                {
                    case 0:
                        if (Col > 1) Name = Cell.Worksheet.Cells[Row, Col - 1].Text; break;
                    case 1:
                        Name = Cell.Worksheet.Cells[Row, Col + 1].Text; break;
                    case 2:
                        if (Row > 1) Name = Cell.Worksheet.Cells[Row - 1, Col].Text; break;
                    case 3:
                        Name = Cell.Worksheet.Cells[Row + 1, Col].Text; break;
                    default: break;
                }
            }
        }
    }

    
}
