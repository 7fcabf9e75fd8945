/*
 * Turns a formula string into a tree of PNode objects with regular expressions. ParseBracket first
 * parses each top-level parenthesised group on its own, pushes it onto BracketStack and replaces
 * it in the text with an "@@N" marker; ParseBracket2 and ParseFunc later hang those nodes back
 * into the tree. The flattened text then goes down through comma lists, "invalid" splits, and/or,
 * relations, addition, multiplication, power, sign, not and terms, with each level splitting at
 * its operator and passing the parts down. Matched nodes get their text replaced by the operator
 * or a label, so a repeated pass over them usually matches nothing. Most parse methods catch their
 * own exceptions, show a message box and return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ExcelParser
{
    public static class ExcelParser
    {
        /// <summary>
        /// Token codes kept in PNode.token. PNNew marks an unclaimed node; ParseFloat,
        /// ParseCellRange, ParseTableCell, ParseCell, ParseIdent, ParseInt, ParseString and
        /// ParseChar act only on nodes that still carry it, so they never retag a node that is
        /// already parsed.
        /// </summary>
        public const int PNNew = 0;
        public const int PNExpression = 1;
        public const int PNExpr = 2;
        public const int PNRela = 3;
        public const int PNAdd = 4;
        public const int PNMult = 5;
        public const int PNUnary = 6;
        public const int PNNeg = 7;
        public const int PNTerm = 8;
        public const int PNBrackets = 9;
        public const int PNBracket2 = 10;
        public const int PNFunc = 11;
        public const int PNParam = 12;
        public const int PNCell = 13;
        public const int PNIdent = 14;
        public const int PNFloat = 15;
        public const int PNInt = 16;
        public const int PNString = 17;
        public const int PNChar = 18;
        public const int PNRange = 19;
        public const int PNTableCell = 20;
        public const int PNCellRange = 21;

        /// <summary>
        /// Every pattern runs through Regex.Match with IgnoreCase. The binary ones begin with a
        /// greedy group, so they split at the last occurrence of their operator: "1-2-3" splits
        /// into "1-2" and "3", which groups from left to right.
        /// </summary>
        private const string Match_Expression = "=(.+)";
        private const string Match_Expr = "(.+)\\s(and|or)\\s(.+)";
        /// <summary>
        /// Two-character relations are tried before Match_Rela2, because on "a&lt;=b" the
        /// single-character pattern would split at "=" and leave "a&lt;" as the left side.
        /// </summary>
        private const string Match_Rela = "(.+)(\\<\\=|\\!\\=|\\>\\=|\\<\\>)(.+)";
        private const string Match_Rela2 = "(.+)(\\:\\=|\\=|\\<|\\>)(.+)";
        /// <summary>
        /// The left part's last non-blank character can't be an operator, so a sign right after an
        /// operator stays unary: "1+-2" splits at "+" into "1" and "-2", while "2*-3" doesn't match
        /// at all and is left to Match_Mult.
        /// </summary>
        private const string Match_Add = "(.*[^\\*\\/\\^\\+\\-\\s]\\s*)(\\+|\\-)(.+)";
        private const string Match_Mult = "(.+)(\\*|\\/|mod)(.+)";
        private const string Match_Pow = "(.+)(\\^)(.+)";
        private const string Match_Unary = "(\\+|\\-)(.+)";
        private const string Match_Neg = "(not)\\s(.+)";
        private const string Match_Term = "(not)\\s(.+)";
        private const string Match_Brackets = ".*\\(.*\\).*";
        private const string Match_Bracket2 = "(\\@\\@)(\\d+)";
        private const string Match_Func = "([a-zA-Z_]+)(\\w)*(\\@\\@)(\\d+)";
        /// <summary>
        /// Splits at the first comma. Commas inside brackets are already hidden behind markers, so
        /// only top-level commas count.
        /// </summary>
        private const string Match_Param = "^([^,]*),(.*)";
        private const string Match_Range = "(.*)invalid(.*)";
        /// <summary>
        /// Groups: 1 the sheet name (only when followed by "!"), 2 the "!", 3 and 5 optional "$"
        /// signs, 4 the column letters, 6 the row digits. The pattern isn't anchored, so it finds
        /// the first cell reference anywhere in the text.
        /// </summary>
        private const string Match_Cell = "(\\w*(?=\\!)|)(\\!?)(\\$?)([a-zA-Z]+)(\\$?)([0-9]+)";
        private const string Match_TableCell = "(\\w*)(\\!?)\\[+(\\@?)(\\w*)]+";
        /// <summary>
        /// Two Match_Cell layouts joined by ":", with the second half in groups 7 to 12.
        /// </summary>
        private const string Match_CellRange = "(\\w*(?=\\!)|)(\\!?)(\\$?)([a-zA-Z]+)(\\$?)([0-9]+)\\:(\\w*(?=\\!)|)(\\!?)(\\$?)([a-zA-Z]+)(\\$?)([0-9]+)";
        private const string Match_Ident = "([a-zA-Z_]+)(\\d*)";
        private const string Match_Float = "^[0-9]+\\.[0-9]*[eE]?[\\-]?[0-9]+";
        private const string Match_Int = "^[0-9]+";
        private const string Match_String = "\"(.*)\"";
        private const string Match_Char = "^\\w$";

        public static List<PNode> BracketStack;

        /// <summary>
        /// When false, ParseCell and ParseCellRange never match, so "A1" falls through to
        /// ParseIdent and becomes PNIdent.
        /// </summary>
        public static bool Param_Detect_Cells = true;

        /// <summary>
        /// One top-level bracket pair from PairInParen: start and finish are the indexes of "(" and
        /// its matching ")", and match is the text between them.
        /// </summary>
        public struct brackpair
        {
            public int start;
            public int finish;
            public string match;
        }

        /// <summary>
        /// Parses aText into a new root node that spans 0 to its length. It reuses the current
        /// BracketStack, so text with brackets needs a list already set up by ParseText. An
        /// exception that escapes Parse is shown in a message box, and null is returned.
        /// </summary>
        public static PNode ContParseText(string aText)
        {
            try
            {
                PNode root = new PNode(null, aText, 0, aText.Length);
                root.text = aText;
                Parse(root);
                return root;
            }
            catch (Exception ex)
            {
                MessageBox.Show("ConteParseText " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Starts from an empty BracketStack, so marker numbers count from 0 for this text.
        /// </summary>
        public static PNode ParseText(string aText)
        {
            BracketStack = new List<PNode>();
            return ContParseText(aText);
        }

        /// <summary>
        /// Both branches call ParseExpression, so the token doesn't change the route.
        /// </summary>
        public static bool Parse(PNode aNode)
        {
            if (aNode.token == PNNew)
            {
                return ParseExpression(aNode);
            }
            return ParseExpression(aNode);
        }

        public static bool ParseBracket2(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Bracket2, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = "()";
                    aNode.token = PNBracket2;
                    aNode.Nodes.Add(BracketStack[Convert.ToInt32(match.Groups[2].Value)]);
                    PNode inner = aNode.Nodes[aNode.Nodes.Count - 1];
                    // The stored positions begin at the "(" in the enclosing text; one step right
                    // moves them onto the first inner character.
                    inner.StartPos++;
                    inner.FinishPos++;
                    // The bracket spans its content plus both brackets: for "(A1)", a content of 2
                    // gives a width of 4.
                    aNode.FinishPos = aNode.StartPos + (inner.FinishPos - inner.StartPos) + 2;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Places the last child right after the one before it and keeps its length, with no gap,
        /// unlike RePosition. It needs at least two children, which ParseFunc always has by this
        /// point.
        /// </summary>
        private static void FunRePosition(PNode target)
        {
            PNode previous = target.Nodes[target.Nodes.Count - 2];
            PNode last = target.Nodes[target.Nodes.Count - 1];
            int length = last.FinishPos - last.StartPos;
            last.StartPos = previous.FinishPos;
            last.FinishPos = last.StartPos + length;
        }

        /// <summary>
        /// Width of a function node: the name span plus the bracket span, with nothing between
        /// them.
        /// </summary>
        private static void FunReSizeSelf(PNode aNode)
        {
            aNode.FinishPos = aNode.StartPos + (aNode.Nodes[0].FinishPos - aNode.Nodes[0].StartPos) + (aNode.Nodes[1].FinishPos - aNode.Nodes[1].StartPos);
        }

        public static bool ParseFunc(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Func, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = "Function";
                    aNode.token = PNFunc;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3].Value + match.Groups[4].Value, match.Groups[3].Index, match.Groups[4].Index + match.Groups[4].Length));
                    ParseTerm(aNode.Nodes[0]);
                    // The bracket child is moved to follow the name before ParseBracket2 runs,
                    // because ParseBracket2 derives its FinishPos from its StartPos.
                    FunRePosition(aNode);
                    ParseTerm(aNode.Nodes[1]);
                    FunReSizeSelf(aNode);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits a range such as "Sheet1!$A$1:$B$2" into two cells, "Sheet1!A1" and "B2". The "$"
        /// signs are left out, only the first half keeps a sheet name, and each half is then parsed
        /// by ParseCell.
        /// </summary>
        public static bool ParseCellRange(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_CellRange, RegexOptions.IgnoreCase);
                if (match.Success && Param_Detect_Cells)
                {
                    aNode.text = "Cell";
                    aNode.token = PNCellRange;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1].Value + match.Groups[2].Value + match.Groups[4].Value + match.Groups[6].Value, match.Groups[1].Index, match.Groups[5].Index + match.Groups[5].Length));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[10].Value + match.Groups[12].Value, match.Groups[10].Index, match.Groups[12].Index + match.Groups[12].Length));
                    ParseCell(aNode.Nodes[0]);
                    ParseCell(aNode.Nodes[1]);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Claims the first cell reference in the text and trims the node's span to it.
        /// </summary>
        public static bool ParseCell(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_Cell, RegexOptions.IgnoreCase);
                if (match.Success && Param_Detect_Cells)
                {
                    aNode.text = "Cell";
                    aNode.token = PNCell;
                    // The end is taken before StartPos moves, since the row's index counts from the
                    // start of the node's text.
                    aNode.FinishPos = aNode.StartPos + match.Groups[6].Index + match.Groups[6].Length;
                    // The span starts at the first part present: the sheet name, else "$", else
                    // the column letters. For " B2" at StartPos 4, column index 1 and row index 2
                    // give FinishPos 4 + 2 + 1 = 7 and StartPos 5.
                    if (match.Groups[1].Length > 0)
                    {
                        aNode.StartPos = aNode.StartPos + match.Groups[1].Index;
                    }
                    else if (match.Groups[3].Length > 0)
                    {
                        aNode.StartPos = aNode.StartPos + match.Groups[3].Index;
                    }
                    else
                    {
                        aNode.StartPos = aNode.StartPos + match.Groups[4].Index;
                    }
                    // Three children: the sheet name (possibly empty), the column letters and the
                    // row digits.
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[4]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[6]));
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Children hold the name before the square brackets, the optional "@" and the name inside,
        /// and any of them may be empty. Node positions are left as they were.
        /// </summary>
        public static bool ParseTableCell(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_TableCell, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = "TableCell";
                    aNode.token = PNTableCell;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[4]));
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Only the token changes; the text stays as the name. The pattern isn't anchored, so any
        /// text containing an ASCII letter or underscore matches.
        /// </summary>
        public static bool ParseIdent(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_Ident, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.token = PNIdent;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Needs digits, a point and at least one more digit, with an optional exponent: "1.5" and
        /// "2.5e-3" match, but "1." does not.
        /// </summary>
        public static bool ParseFloat(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_Float, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.token = PNFloat;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Anchored at the start only, so text that begins with a digit is tagged PNInt and keeps
        /// its text.
        /// </summary>
        public static bool ParseInt(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_Int, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.token = PNInt;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Accepts any text holding two double quotes, and the quotes stay in the node text.
        /// </summary>
        public static bool ParseString(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_String, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.token = PNString;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A single word character. Single ASCII letters and digits are already taken by ParseIdent
        /// and ParseInt, so this catches what those two miss.
        /// </summary>
        public static bool ParseChar(PNode aNode)
        {
            try
            {
                if (aNode.token != PNNew)
                {
                    return false;
                }
                Match match = Regex.Match(aNode.text, Match_Char, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.token = PNChar;
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Tries leaf forms in an order that stops one pattern from hiding another. ParseFunc goes
        /// before ParseBracket2 because a function's text contains a marker. ParseFloat goes before
        /// ParseInt because "1.5" starts with digits. ParseCellRange goes before ParseCell because
        /// "A1:B2" starts with a cell. ParseTableCell goes before ParseCell because "Table1[Qty]"
        /// contains "Table1". Cells go before ParseIdent because "A1" also fits the identifier
        /// pattern.
        /// </summary>
        public static bool ParseTerm(PNode aNode)
        {
            try
            {
                if (ParseFunc(aNode)) return true;
                if (ParseBracket2(aNode)) return true;
                if (ParseFloat(aNode)) return true;
                if (ParseCellRange(aNode)) return true;
                if (ParseTableCell(aNode)) return true;
                if (ParseCell(aNode)) return true;
                if (ParseIdent(aNode)) return true;
                if (ParseInt(aNode)) return true;
                if (ParseString(aNode)) return true;
                if (ParseChar(aNode)) return true;
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Handles "not" followed by a blank and an operand. The node text keeps the word as
        /// written, for example "NOT". Text without a match goes to ParseTerm.
        /// </summary>
        public static bool ParseNeg(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Neg, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = match.Groups[1].Value;
                    aNode.token = PNNeg;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[2]));
                    // ParseNeg runs first so that "not not x" nests. ParseTerm then does nothing
                    // if the child has already become a negation, because its text is now "not".
                    ParseNeg(aNode.Nodes[0]);
                    ParseTerm(aNode.Nodes[0]);
                    return true;
                }
                return ParseTerm(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A "+" or "-" followed by an operand becomes a PNUnary node with text "+" or "-" and one
        /// child; "--1" nests two sign nodes around the integer 1. Text without a match goes on to
        /// ParseNeg.
        /// </summary>
        public static bool ParseUnary(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Unary, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    if (match.Groups[1].Value == "+")
                    {
                        aNode.text = "+";
                    }
                    else
                    {
                        aNode.text = "-";
                    }
                    aNode.token = PNUnary;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[2]));
                    ParseUnary(aNode.Nodes[0]);
                    ParseNeg(aNode.Nodes[0]);
                    return true;
                }
                return ParseNeg(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits at the last "^". The node is tagged PNMult, so power and multiplication nodes
        /// differ only by their text.
        /// </summary>
        public static bool ParsePow(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Pow, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = match.Groups[2].Value;
                    aNode.token = PNMult;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3]));
                    ParsePow(aNode.Nodes[0]);
                    ParseUnary(aNode.Nodes[0]);
                    RePosition(aNode, 1);
                    ParseUnary(aNode.Nodes[1]);
                    ReSizeSelf(aNode, 1);
                    return true;
                }
                return ParseUnary(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits at the last "*", "/" or "mod". The left side recurses at this level, and both
        /// sides then go to ParsePow.
        /// </summary>
        public static bool ParseMult(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Mult, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = match.Groups[2].Value;
                    aNode.token = PNMult;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3]));
                    // The left part may hold more operators of this level, so it is parsed here
                    // first; the right part, cut after the last operator, goes only to the next
                    // level down. The lower-level call on a left part that has already been split
                    // matches nothing, because its text is now just the operator.
                    ParseMult(aNode.Nodes[0]);
                    ParsePow(aNode.Nodes[0]);
                    // RePosition must run before the right part is parsed, because leaf parsers
                    // such as ParseCell compute positions from the node's StartPos.
                    RePosition(aNode, 1);
                    ParsePow(aNode.Nodes[1]);
                    ReSizeSelf(aNode, 1);
                    return true;
                }
                return ParsePow(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Moves the last child so it starts insetLength characters (the operator's width) after
        /// the previous child ends, keeping its length. For "A1+B2", with the left child at 0 to 2
        /// and a right child 2 characters long, the right child moves to 3 to 5.
        /// </summary>
        private static void RePosition(PNode target, int insetLength)
        {
            if (target.Nodes.Count > 1)
            {
                PNode previous = target.Nodes[target.Nodes.Count - 2];
                PNode last = target.Nodes[target.Nodes.Count - 1];
                int length = last.FinishPos - last.StartPos;
                last.StartPos = previous.FinishPos + insetLength;
                last.FinishPos = last.StartPos + length;
            }
        }

        /// <summary>
        /// Sets the node's width to both children plus the operator: for "A1+B2", 2 + 2 + 1 gives
        /// FinishPos = StartPos + 5.
        /// </summary>
        private static void ReSizeSelf(PNode aNode, int insetLength)
        {
            if (aNode.Nodes.Count > 1)
            {
                aNode.FinishPos = aNode.StartPos + (aNode.Nodes[0].FinishPos - aNode.Nodes[0].StartPos) + (aNode.Nodes[1].FinishPos - aNode.Nodes[1].StartPos) + insetLength;
            }
        }

        /// <summary>
        /// Binary addition and subtraction, below relations and above multiplication. Text without
        /// a binary "+" or "-" goes to ParseMult.
        /// </summary>
        public static bool ParseAdd(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Add, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = match.Groups[2].Value;
                    aNode.token = PNAdd;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3]));
                    ParseAdd(aNode.Nodes[0]);
                    ParseMult(aNode.Nodes[0]);
                    RePosition(aNode, 1);
                    ParseMult(aNode.Nodes[1]);
                    ReSizeSelf(aNode, 1);
                    return true;
                }
                return ParseMult(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Relations ":=", "=", "&lt;" and "&gt;", tried after ParseRela has ruled out the
        /// two-character forms.
        /// </summary>
        public static bool ParseRela2(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Rela2, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = match.Groups[2].Value;
                    aNode.token = PNRela;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3]));
                    ParseRela2(aNode.Nodes[0]);
                    ParseAdd(aNode.Nodes[0]);
                    RePosition(aNode, 1);
                    ParseAdd(aNode.Nodes[1]);
                    ReSizeSelf(aNode, 1);
                    return true;
                }
                return ParseAdd(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Two-character relations. RePosition and ReSizeSelf use an inset of 2 to match the
        /// operator's width.
        /// </summary>
        public static bool ParseRela(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Rela, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = match.Groups[2].Value;
                    aNode.token = PNRela;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3]));
                    ParseRela(aNode.Nodes[0]);
                    ParseRela2(aNode.Nodes[0]);
                    RePosition(aNode, 2);
                    ParseRela2(aNode.Nodes[1]);
                    ReSizeSelf(aNode, 2);
                    return true;
                }
                return ParseRela2(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits at the last "and" or "or" with blanks on both sides. No RePosition or ReSizeSelf
        /// runs here, so the children keep the positions they were created with.
        /// </summary>
        public static bool ParseExpr(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, Match_Expr, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = match.Groups[2].Value;
                    aNode.token = PNExpr;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[3]));
                    ParseExpr(aNode.Nodes[0]);
                    ParseRela(aNode.Nodes[0]);
                    ParseRela(aNode.Nodes[1]);
                    return true;
                }
                return ParseRela(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits at every occurrence of "invalid", working from the end because the greedy head
        /// group makes each match take the last one. Each tail is inserted at the front, so the
        /// children end up in source order: "a invalid b invalid c" yields "a ", " b " and " c",
        /// and each is sent to ParseExpr.
        /// </summary>
        public static bool ParseRange(PNode aNode)
        {
            try
            {
                string text = aNode.text;
                Match match = Regex.Match(text, Match_Range, RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    return ParseExpr(aNode);
                }
                aNode.text = "Range";
                aNode.token = PNRange;
                Group head = null;
                while (match.Success)
                {
                    aNode.Nodes.Insert(0, new PNode(aNode, match.Groups[2]));
                    ParseExpr(aNode.Nodes[0]);
                    head = match.Groups[1];
                    text = head.Value;
                    match = Regex.Match(text, Match_Range, RegexOptions.IgnoreCase);
                }
                aNode.Nodes.Insert(0, new PNode(aNode, head));
                ParseExpr(aNode.Nodes[0]);
                return ParseExpr(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Splits a comma list into one child per item, parses each with ParseRange and tracks
        /// positions relative to this node. For "A1,2,B3" the children span 0 to 2, 3 to 4 and 5 to
        /// 7, and FinishPos becomes StartPos + 7.
        /// </summary>
        public static bool ParseParam(PNode aNode)
        {
            try
            {
                string text = aNode.text;
                Match match = Regex.Match(text, Match_Param, RegexOptions.IgnoreCase);
                if (!match.Success)
                {
                    return ParseRange(aNode);
                }
                aNode.text = "Parameters";
                aNode.token = PNParam;
                Group rest = null;
                int position = 0;
                while (match.Success)
                {
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1].Value, position, position + match.Groups[1].Length));
                    PNode last = aNode.Nodes[aNode.Nodes.Count - 1];
                    ParseRange(last);
                    rest = match.Groups[2];
                    // Drops the item and its comma, so the next match runs on what remains.
                    text = text.Substring(match.Groups[1].Length + 1, text.Length - (match.Groups[1].Length + 1));
                    // Advances by the parsed item's span plus one for the comma.
                    position = position + (last.FinishPos - last.StartPos) + 1;
                    match = Regex.Match(text, Match_Param, RegexOptions.IgnoreCase);
                }
                // After the loop, rest holds the text that follows the last comma, and it becomes
                // the final item.
                aNode.Nodes.Add(new PNode(aNode, rest.Value, position, position + rest.Length));
                ParseRange(aNode.Nodes[aNode.Nodes.Count - 1]);
                aNode.FinishPos = aNode.StartPos + aNode.Nodes[aNode.Nodes.Count - 1].FinishPos;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Lists the outermost bracket pairs in order, with nested brackets kept inside each pair's
        /// text: "f(a(b))+(c)" gives 1 to 6 with "a(b)" and 8 to 10 with "c". A "(" that is never
        /// closed produces no pair.
        /// </summary>
        public static IEnumerable<brackpair> PairInParen(string s)
        {
            int depth = 0;
            int start = 0;
            StringBuilder current = new StringBuilder();
            List<brackpair> pairs = new List<brackpair>();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    case '(':
                        if (depth == 0)
                        {
                            start = i;
                        }
                        depth++;
                        current.Append(c);
                        break;
                    case ')':
                        depth--;
                        current.Append(c);
                        if (depth == 0)
                        {
                            brackpair pair = new brackpair();
                            pair.start = start;
                            pair.finish = i;
                            // Removes the outer "(" and ")" from the collected text.
                            pair.match = current.ToString().Substring(1, current.Length - 2);
                            pairs.Add(pair);
                            current = new StringBuilder();
                        }
                        break;
                    default:
                        if (depth > 0)
                        {
                            current.Append(c);
                        }
                        break;
                }
            }
            return pairs;
        }

        public static bool ParseBracket(PNode aNode)
        {
            try
            {
                string text = aNode.text;
                Match match = Regex.Match(text, Match_Brackets, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    IEnumerable<brackpair> pairs = PairInParen(text);
                    int offset = 0;
                    while (pairs.Count() > 0)
                    {
                        brackpair pair = pairs.First();
                        string inner = pair.match;
                        // For an empty pair "()", finish is moved onto start, so its child spans
                        // no characters and the splice below skips two characters instead of one.
                        if (inner == "")
                        {
                            pair.finish = pair.start;
                        }
                        PNode child;
                        if (inner == "")
                        {
                            child = new PNode(aNode, inner, offset + pair.start, offset + pair.finish);
                        }
                        else
                        {
                            child = new PNode(aNode, inner, offset + pair.start, offset + pair.finish - 1);
                        }
                        // The child's own brackets are parsed and pushed before the child itself,
                        // so inner groups get lower marker numbers than the group that encloses
                        // them.
                        ParseBracket(child);
                        ParseParam(child);
                        BracketStack.Add(child);
                        string oldText = aNode.text;
                        string marker = "@@" + (BracketStack.Count - 1).ToString();
                        // Tracks how far the rewritten text has shrunk against the original, so
                        // later children keep positions in original coordinates. For example,
                        // replacing "(A1,B2)" (finish minus start is 6) with "@@0" shortens the
                        // text by 6 - 3 + 1 = 4. An empty pair "()", its finish moved back onto its
                        // start, is two characters long, so "@@0" shortens it by 0 - 3 + 2 = -1.
                        offset += pair.finish - pair.start - marker.Length + (inner == "" ? 2 : 1);
                        aNode.text = oldText.Substring(0, pair.start);
                        aNode.text += marker;
                        if (pair.match == "")
                        {
                            aNode.text += oldText.Substring(pair.finish + 2, oldText.Length - pair.finish - 2);
                        }
                        else
                        {
                            aNode.text += oldText.Substring(pair.finish + 1, oldText.Length - pair.finish - 1);
                        }
                        // Pairs are recomputed on the rewritten text, so the loop ends once no
                        // bracket is left outside a marker.
                        pairs = PairInParen(aNode.text);
                    }
                }
                return ParseParam(aNode);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Entry point for one text. A leading "=" gives a PNExpression node with text "=" and one
        /// child for the rest, which is parsed through ParseBracket; other text is parsed in place.
        /// Exceptions are swallowed and reported as false, with no message.
        /// </summary>
        public static bool ParseExpression(PNode aNode)
        {
            try
            {
                Match match = Regex.Match(aNode.text, "^=(.*)$", RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    aNode.text = "=";
                    aNode.token = PNExpression;
                    aNode.Nodes.Add(new PNode(aNode, match.Groups[1]));
                    ParseBracket(aNode.Nodes[0]);
                    return true;
                }
                return ParseBracket(aNode);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
