/*
 * PNode is a node in a formula parse tree. It stores a token kind, the matched text and a start
 * and finish position. Positions are stored relative to the parent node, so FullStartPos adds up
 * the offsets of all ancestors to get the position in the full text. PColorNode adds a drawing
 * colour to a node.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Drawing;

namespace ExcelParser
{
    public class PNode
    {
        public PNode Parent;
        public int token;
        public string text;
        public List<PNode> Nodes;
        public int StartPos;
        public int FinishPos;

        public PNode()
        {
            Nodes = new List<PNode>();
        }

        public PNode(PNode aParent, string aText, int aStartPos, int aFinishPos)
        {
            Nodes = new List<PNode>();
            text = aText;
            StartPos = aStartPos;
            FinishPos = aFinishPos;
            Parent = aParent;
        }
        /// <summary>
        /// For a match at index 3 with length 2, StartPos is 3 and FinishPos is 5, so the finish
        /// position is exclusive.
        /// </summary>
        public PNode(PNode aParent, Group aMatch)
        {
            Nodes = new List<PNode>();
            text = aMatch.Value;
            StartPos = aMatch.Index;
            FinishPos = StartPos + aMatch.Length;
            Parent = aParent;
        }

        /// <summary>
        /// Ten token kinds count as terms, covering functions, brackets, literals, cells,
        /// identifiers, table cells and ranges; any other token returns false.
        /// </summary>
        public static bool isTerm(PNode aNode)
        {
            switch (aNode.token)
            {
                case ExcelParser.PNFunc:
                    return true;
                case ExcelParser.PNBrackets:
                    return true;
                case ExcelParser.PNFloat:
                    return true;
                case ExcelParser.PNInt:
                    return true;
                case ExcelParser.PNString:
                    return true;
                case ExcelParser.PNChar:
                    return true;
                case ExcelParser.PNCell:
                    return true;
                case ExcelParser.PNIdent:
                    return true;
                case ExcelParser.PNTableCell:
                    return true;
                case ExcelParser.PNCellRange:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// For example, an own StartPos of 2 under a parent at 4 whose parent is at 10 gives 16.
        /// </summary>
        public int FullStartPos()
        {
            PNode aPrnt = Parent;
            int iOff = 0;
            while (aPrnt != null)
            {
                iOff += aPrnt.StartPos;
                aPrnt = aPrnt.Parent;
            }
            return (iOff + StartPos);
        }
        private int getFullLen(PNode aNode)
        {
            int iRet = 0;
            foreach (PNode aNd in aNode.Nodes)
            {
                iRet += getFullLen(aNd);
            }
            iRet += FinishPos - StartPos;
            return iRet;
        }
        /// <summary>
        /// Only this node's own span is returned, and the lengths of child nodes are not added.
        /// </summary>
        public int FullLength()
        {
            return FinishPos - StartPos;
        }
    }

    public class PColorNode : PNode
    {
        public Color Color;
    }
}
