/*
 * Turns a parsed PNode tree back into text in three forms: prefix function notation, fully
 * bracketed infix, and VB-style expression code. VBExpression dispatches on each node's token and
 * recurses through VBInfixNode and VBPrefixNode, which join children with a separator. Cell and
 * cell-range nodes are never rendered here; the caller's HandleCell delegate supplies their text.
 */
using System;

namespace ExcelParser
{
   public class Flatten
    {
        /// <summary>
        /// A leaf yields its text; otherwise the node text is followed by its children in brackets,
        /// comma separated, e.g. node + with leaves 1 and 2 gives +(1, 2).
        /// </summary>
        public static string PreFixNotation(PNode aNode)
        {
            if (aNode.Nodes.Count == 0) return aNode.text;
            string Result = aNode.text + "(";
            for (int i = 0; i < aNode.Nodes.Count; i++)
            {
                if (i == 0) Result += PreFixNotation(aNode.Nodes[i]);
                else Result += ", " + PreFixNotation(aNode.Nodes[i]);
            }
            Result += ")";
            return Result;
        }

        /// <summary>
        /// Each child is bracketed and the node text is placed between them, so + over 1, 2 and 3
        /// gives (1)+(2)+(3), while a single child gives just (1).
        /// </summary>
        public static string InFixNotation(PNode aNode)
        {
            if (aNode.Nodes.Count == 0) return aNode.text;
            string Result = "(";
            for (int i = 0; i < aNode.Nodes.Count; i++)
            {
                if (i == 0) Result += InFixNotation(aNode.Nodes[i]);
                else Result += ")" + aNode.text + "(" + InFixNotation(aNode.Nodes[i]);
            }
            Result += ")";
            return Result;
        }

        /// <summary>
        /// Joins the VB text of the children with aInfix. The test is on an empty accumulator
        /// rather than the position, so children that render as empty text are passed over without
        /// a separator.
        /// </summary>
        private static String VBInfixNode(PNode aNode, String aInfix, HandleCell CellHandler)
        { 
            string ss="";
             foreach (PNode node in aNode.Nodes)
                   if (ss == "") 
                       ss = VBExpression(node, CellHandler);
                   else ss += aInfix + VBExpression(node, CellHandler);
             return ss;
        }

        /// <summary>
        /// Joins the children the same way as VBInfixNode, using aSeparator, then wraps the result
        /// as aPrefix(...).
        /// </summary>
        private static String VBPrefixNode(PNode aNode, String aPrefix, String aSeparator, HandleCell CellHandler)
        {
            string ss = "";
            // A cell range is rendered by the cell handler and then wrapped, instead of rendering
            // its children.
            if (aNode.token == ExcelParser.PNCellRange) return aPrefix + "(" + VBExpression(aNode, CellHandler) + ")";
            foreach (PNode node in aNode.Nodes)
                if (ss == "") ss = VBExpression(node, CellHandler);
                else ss += aSeparator + VBExpression(node, CellHandler);
            ss = aPrefix + "(" + ss + ")";
            return ss;
        }

       
        /// <summary>
        /// Renders one node by its token; tokens not listed give an empty string. Any exception,
        /// such as a PNFunc or PNTableCell missing children, is caught and turned into
        /// Error(message) text, so one bad node does not stop the whole expression.
        /// </summary>
        public static string VBExpression(PNode aNode, HandleCell CellHandler)
        {
            string Result = "";
            PNode Node = aNode;
            string Text = "";
            try
            {
                switch (Node.token)
                {
                    case ExcelParser.PNNew: Text = (Node.text); break;
                    case ExcelParser.PNExpression: 
                        // With one child the node text acts as a prefix operator; otherwise the
                        // first two children are joined by =, and any further children are not
                        // rendered.
                        if (Node.Nodes.Count == 1) Text = (" " + Node.text + " " + VBExpression(Node.Nodes[0], CellHandler));
                        else Text = VBExpression(Node.Nodes[0], CellHandler) + " = " + VBExpression(Node.Nodes[1], CellHandler);
                        break;
                    case ExcelParser.PNExpr: Text = (VBInfixNode(Node, Node.text , CellHandler )); break;
                    case ExcelParser.PNMult: Text = (VBInfixNode(Node, Node.text, CellHandler)); break;
                    case ExcelParser.PNUnary: Text = (Node.text + VBExpression(aNode.Nodes[0], CellHandler)); break;
                    case ExcelParser.PNAdd: Text = (VBInfixNode(Node, Node.text, CellHandler)); break;
                    case ExcelParser.PNRela: Text = (VBInfixNode(Node, Node.text, CellHandler)); break;
                    case ExcelParser.PNIdent: Text = (Node.text); break;
                    case ExcelParser.PNFunc:
                        // A PNParam argument list already supplies its own brackets through
                        // VBPrefixNode, so brackets are only added around a single argument or
                        // around the cells a single range argument was expanded into.
                        if (Node.Nodes[1].Nodes[0].token == ExcelParser.PNParam) 
                            Text = (VBExpression(Node.Nodes[0], CellHandler) +
                           VBExpression(Node.Nodes[1].Nodes[0], CellHandler));
                        else 
                            Text = (VBExpression(Node.Nodes[0], CellHandler) + "(" +
                            VBInfixNode(Node.Nodes[1], ", ", CellHandler) + ")");
                        break;
                    case ExcelParser.PNBracket2: Text = (VBPrefixNode(Node, "", ", ", CellHandler)); break;
                    case ExcelParser.PNRange: Text = (VBPrefixNode(Node, "", ", ", CellHandler)); break;
                    case ExcelParser.PNParam: Text = (VBPrefixNode(Node, "", ", ", CellHandler)); break;
                    case ExcelParser.PNInt: Text = (Node.text); break;
                    case ExcelParser.PNFloat: Text = (Node.text); break;
                    case ExcelParser.PNCell: Text = (CellHandler(Node)); break;
                    case ExcelParser.PNString: Text = (Node.text); break;
                    // Joins the first child's text, an exclamation mark, then the second and third
                    // children's text with nothing between them.
                    case ExcelParser.PNTableCell: Text = (Node.Nodes[0].text + "!" + Node.Nodes[1].text + Node.Nodes[2].text); break;
                    case ExcelParser.PNCellRange: Text = (CellHandler(Node)); break;
                }
            }
            catch (Exception e) { Text = "Error(" + e.Message + ")"; }
            if (Result == "") Result = Text;
            else Result += Text;
            return Result;
        }

       /// <summary>
       /// Supplied by the caller to produce the text for PNCell and PNCellRange nodes.
       /// </summary>
       public delegate String HandleCell(PNode aNode);
    }
}
