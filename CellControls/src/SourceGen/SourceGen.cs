/*
 * Turns spreadsheet formulas into VBA, C# and Delphi source. For a chosen function cell it
 * collects every cell the formula depends on and orders them so each function cell follows the
 * cells it reads. It then renders each cell as a statement or a comment inside a generated
 * function, plus a test function. TraceTree produces that ordered list with the target cell last.
 * Each top-level generator walks the list and calls per-cell helpers that parse the cell's
 * formula, rewrite the tree with TransformNodes and print it with Flatten.VBExpression. The
 * rewrites are chosen by the static trans_ flags, which the helpers set before transforming, so
 * any flag a helper does not set keeps the value an earlier call left; the printer resolves
 * references through the HandleCell callbacks, which read the static HandleProps and HandleCd
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelParser;
using static ExcelParser.ExcelParser;
using CellControls;
using Microsoft.Office.Interop.Excel;


namespace SourceGen
{
    public class SourceGen {

        /// <summary>
        /// Each trans_ flag switches one rewrite in TransformNodes and is read on every recursive
        /// call, so it must hold its value for the whole transform of one formula; trans_IF and
        /// trans_Power start true.
        /// </summary>
        public static bool trans_Colon = false;
        public static bool trans_Math = false;
        public static bool trans_Bool = false;
        public static bool trans_IF = true;
        public static bool trans_Sum = true;
        /// <summary>
        /// When set, an expression node is replaced by its first child, so only the right-hand
        /// formula is printed; GenerateCS_Return uses this to emit a return statement.
        /// </summary>
        public static bool trans_Return = false;
        public static bool trans_Power = true;
        public static bool trans_Pi = false;
        /// <summary>
        /// Variant of trans_Pi that turns PI() into the bare identifier PI instead of Math.PI; the
        /// Delphi helpers set this one.
        /// </summary>
        public static bool trans_const_Pi = false;
        public static bool trans_Arc = false;
        public static bool trans_And = false;
        public static bool trans_Sqrt = false;
        /// <summary>
        /// Chooses how HandleCell and HandleCell_Struct resolve a single-cell reference: true
        /// searches every defined cell in HandleCd, false only the arguments of the function being
        /// printed.
        /// </summary>
        public static bool useglobal = false;

        /// <summary>
        /// Context for the HandleCell callbacks, which Flatten calls with only a node; each
        /// expression helper assigns both just before flattening, and they stay set to the last
        /// formula printed.
        /// </summary>
        private static CellDefs HandleCd = null;
        private static FunProps HandleProps = null;
        
        /// <summary>
        /// Progress value passed to Generation.SetProgress while tracing; it rises by one per
        /// traced function cell, wraps back to 0 at 100, and the top-level C# and Delphi generators
        /// reset it to 0.
        /// </summary>
        public static int tracecount = 0;

        /// <summary>
        /// Prints one reference node. A range goes to FunProps.generateRange. A single cell becomes
        /// the name of the matching definition or argument with spaces turned into underscores. A
        /// cell with no match is printed as written, e.g. B3 or Rates!B3. Nodes[0], [1] and [2] of
        /// a PNCell are sheet, column and row, the same shape the range expansion in TransformNodes
        /// builds. Any other token yields the marker {UNHANDLED}.
        /// </summary>
        private static string HandleCell(PNode node)
        {
            if (node.token == PNCellRange)
            {
                return HandleProps.generateRange(node);
            }


         
            if (node.token == PNCell)
            {
                string local = node.Nodes[1].text + node.Nodes[2].text;
                string external = node.Nodes[0].text + "!" + node.Nodes[1].text + node.Nodes[2].text;
                // Definitions and arguments are matched on "sheet!ref"; a reference written without
                // a sheet is on the function cell's own sheet.
                string full = (node.Nodes[0].text == "" ? HandleProps.parent.Worksheet + "!" + local : external).ToLower();


                if (useglobal)
                {
                    // Both sides are lowercased and stripped of $, so with the function on sheet
                    // Data a sheet-less B3 gives full = data!b3, which matches a definition on
                    // Data with Ref $B$3; the first match wins.
                    foreach (Cell C in HandleCd.Cells)
                    {
                        string CRef = C.Ref.ToLower().Replace("$", "");
                        if (C.Worksheet.ToLower() + "!" + CRef == full)
                        {
                            return C.Name.Replace(' ', '_');
                        }
                    }
                }
                else
                {
                    // Argument references are compared whole after lowercasing and removing $, so
                    // an argument whose Reference is Data!$B$3 matches the same data!b3 and yields
                    // its name.
                    foreach (Argument a in HandleProps.Arguments)
                    {
                        string ARef = a.Reference.Replace("$", "").ToLower();
                        if (ARef == full)
                        {
                            return a.Name.Replace(' ', '_');
                        }
                    }
                }

                // Unmatched references keep their original case, because local and external are
                // built from the node text rather than from the lowercased full.
                if (node.Nodes[0].text == "")
                {
                    return local;
                }
                else
                {
                    return external;
                }
            }


            return "{UNHANDLED}";


        }

        /// <summary>
        /// Same lookup as HandleCell, but when useglobal is set the name is qualified with the
        /// generated struct variable: output. for function cells, input. for all others. A match
        /// through the argument list carries no prefix.
        /// </summary>
        private static string HandleCell_Struct(PNode node)
        {
            if (node.token == PNCellRange)
            {
                return HandleProps.generateRange(node);
            }



            if (node.token == PNCell)
            {
                string local = node.Nodes[1].text + node.Nodes[2].text;
                string external = node.Nodes[0].text + "!" + node.Nodes[1].text + node.Nodes[2].text;
                // Definitions and arguments are matched on "sheet!ref"; a reference written without
                // a sheet is on the function cell's own sheet.
                string full = (node.Nodes[0].text == "" ? HandleProps.parent.Worksheet + "!" + local : external).ToLower();


                if (useglobal)
                {
                    foreach (Cell C in HandleCd.Cells)
                    {
                        string CRef = C.Ref.ToLower().Replace("$", "");
                        if (C.Worksheet.ToLower() + "!" + CRef == full)
                        {
                            if (C.Type == CellType.Fun)
                            {
                                return "output." + C.Name.Replace(' ', '_');
                            }
                            else
                            {
                                return "input." + C.Name.Replace(' ', '_');
                            }
                        }
                    }
                }
                else
                {
                    foreach (Argument a in HandleProps.Arguments)
                    {
                        string ARef = a.Reference.Replace("$", "").ToLower();
                        if (ARef == full)
                        {
                            return a.Name.Replace(' ', '_');
                        }
                    }
                }

                if (node.Nodes[0].text == "")
                {
                    return local;
                }
                else
                {
                    return external;
                }
            }


            return "{UNHANDLED}";
        }


        /// <summary>
        /// Tells whether a function cell may be placed next: each of its arguments must already
        /// appear in aList, compared as Worksheet!Ref against the argument's Reference exactly,
        /// with case and $ kept. InitializeFunction runs first on the cell's FunProps, so the
        /// argument list is read after that call. A cell with no arguments is ready, and TraceTree
        /// only calls this for Fun cells.
        /// </summary>
        public static bool CellReady(Cell aCell, List<Cell> aList, Workbook book, CellDefs CD)
        {
            FunProps props = (FunProps)aCell.Props;
            CellAnalysis.InitializeFunction(props, book, CD);

            




            foreach (Argument arg in props.Arguments)
            {
                if (aCell.Type != CellType.Fun)
                {
                    continue;
                }
                // The first argument with no matching cell in aList ends the check with false.
                bool found=false;
                foreach(Cell lcell in aList)
                {
                    if (lcell.Worksheet + "!" + lcell.Ref == arg.Reference)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Appends aCell unless a cell with the same Ref and Worksheet, compared case-sensitively,
        /// is already listed; TraceTree uses it for variable arguments, which a nested trace may
        /// already have added.
        /// </summary>
        public static void DoAdd(ref List<Cell> Alist, Cell aCell)
        {
            foreach (Cell cell in Alist)
            {
                if (cell.Ref == aCell.Ref && cell.Worksheet == aCell.Worksheet)
                {
                    return;
                }
            }
            Alist.Add(aCell);
        }


        /// <summary>
        /// Returns FunCell's dependencies in an order where each function cell follows the cells it
        /// reads, with FunCell last, or null after a message when FunCell is not a function. For
        /// example, say F reads function G and variable B1, and G reads variable C1. The nested
        /// trace of G gives [C1, G]: C1 is added, then G is ready and added, then B1 is added and F
        /// appended, giving [C1, G, B1, F]. An argument only matches a defined cell whose
        /// Worksheet!Ref equals its Reference exactly.
        /// </summary>
        public static List<Cell> TraceTree(Cell FunCell, CellDefs CD, Workbook book, List<Cell> tracing = null)
        {
            if (FunCell.Type != CellType.Fun)
            {
                System.Windows.Forms.MessageBox.Show("CELL IS NOT A FUNCTION");
                return null;
            }
            // tracing holds the cells on the current path; a cell met again on it adds nothing here,
            // as it is listed where its own trace ends.
            if (tracing == null) tracing = new List<Cell>();
            if (tracing.Contains(FunCell)) return new List<Cell>();
            tracing.Add(FunCell);

            List<Cell> Ordered = new List<Cell>();
            // Pending holds function cells from nested traces whose arguments were not all in
            // Ordered when they arrived.
            List<Cell> Pending = new List<Cell>();


            FunProps props = (FunProps)FunCell.Props;

            // The counter is shared across the whole recursion, so the progress value advances
            // once per visited function cell.
            Generation.SetProgress("Tracing cell tree..", SourceGen.tracecount);
            SourceGen.tracecount++;
            if (SourceGen.tracecount >= 100)
            {
                SourceGen.tracecount = 0;
            }

            foreach (Argument arg in props.Arguments)
            {
                foreach (Cell aCell in CD.Cells)
                {
                    if (aCell.Worksheet + "!" + aCell.Ref == arg.Reference)
                    {
                        if (aCell.Type == CellType.Fun)
                        {
                            // Recursion follows only Output cells and stops at one on the current
                            // path, so formulas that refer to each other reach the later
                            // circular-loop check.
                            List<Cell> nested = TraceTree(aCell, CD, book, tracing);
                            foreach (Cell onecell in nested)
                            {
                                // Cells already ordered are skipped; a variable cell goes straight
                                // in, while a function cell waits in Pending if some of its
                                // arguments are not yet in Ordered.
                                if (!Ordered.Contains(onecell))
                                {
                                    if (onecell.Type == CellType.Fun)
                                    {
                                        if (CellReady(onecell, Ordered, book, CD))
                                        {
                                            Ordered.Add(onecell);
                                        }
                                        else
                                        {
                                            Pending.Add(onecell);
                                        }
                                    }
                                    else
                                    {
                                        Ordered.Add(onecell);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            // Removing FunCell once its arguments are traced limits the cycle guard to the current
            // path, so a cell shared by two branches is traced in each of them.
            tracing.Remove(FunCell);

            // Cells whose arguments were not yet in Ordered are retried until a full pass adds none;
            // a pass with no progress means the remaining cells depend on each other, so the loop
            // stops and those cells are left out of the result.
            while (Pending.Count > 0)
            {
                int start = Pending.Count;
                int i = 0;
                // i only advances when a cell stays pending, because removing Pending[i] shifts
                // the next cell into slot i.
                while (i < Pending.Count)
                {
                    if (CellReady(Pending[i], Ordered, book, CD))
                    {
                        Ordered.Add(Pending[i]);
                        Pending.Remove(Pending[i]);
                    }
                    else
                    {
                        i++;
                    }
                }

                if (start == Pending.Count)
                {
                    System.Windows.Forms.MessageBox.Show("Circular loop detected!");
                    break;
                }


            }

            // Only variable arguments are added here; function arguments came in through their
            // nested traces above, and DoAdd skips variables that a nested trace already placed.
            foreach (Argument arg in props.Arguments)
            {
                foreach (Cell aCell in CD.Cells)
                {
                    if (aCell.Worksheet + "!" + aCell.Ref == arg.Reference)
                    {
                        if (aCell.Type == CellType.Var)
                        {
                            DoAdd(ref Ordered, aCell);
                        }
                    }
                }
            }


            // The traced cell is always appended last; every generator relies on Ordered.Last()
            // being FunCell.
            Ordered.Add(FunCell);

            return Ordered;

        }

        /// <summary>
        /// Rewrites a parsed formula tree in place, top-down, according to the trans_ flags, and
        /// returns the node that takes aNode's place: aNode itself, or its first child when
        /// trans_Return drops an expression node. At each node it first applies the operator and
        /// function rewrites, then expands ranges among the children into single cell nodes, then
        /// recurses into every child and stores the returned node back. homesheet supplies the
        /// sheet for ranges written without one.
        /// </summary>
        public static PNode TransformNodes(PNode aNode, Workbook book, Worksheet homesheet)
        {

            // Rewrites "a^b" into a call node Power(a, b): a function-name node plus a bracket
            // node holding a comma node with both operands. Later passes then treat it like any
            // other PNFunc node.
            if (trans_Power && aNode.token == PNMult && aNode.text == "^")
            {
                PNode newnode = new PNode(aNode, "()", 0, aNode.FinishPos - aNode.StartPos);
                newnode.token = PNParam;
                newnode.Nodes.Add(aNode.Nodes[0]);
                newnode.Nodes.Add(aNode.Nodes[1]);

                PNode inner = new PNode(aNode, "()", 0, aNode.FinishPos - aNode.StartPos);
                inner.token = PNIdent;
                inner.Nodes.Add(newnode);

                PNode funname = new PNode(aNode, "Power", 0, aNode.FinishPos - aNode.StartPos);
                funname.token = PNIdent;

                // The original operands were moved into newnode above, so clearing aNode's
                // children does not lose them.
                aNode.Nodes.Clear();
                aNode.token = PNFunc;
                aNode.text = "Function";
                aNode.Nodes.Add(funname);
                aNode.Nodes.Add(inner);


            }

            if (trans_Colon && aNode.token == PNExpression)
            {
                // The helpers print the cell name followed by the flattened body, and the Delphi
                // ones set this flag so the expression node reads as the Pascal assignment :=.
                aNode.text = ":=";
            }

            if (trans_Return && aNode.token == PNExpression)
            {
                // Everything below, including the range expansion and the recursion, now works on
                // the child, and the caller stores that child in place of the expression node.
                aNode = aNode.Nodes[0];
            }

            if (aNode.token == PNFunc)
            {

                // SUM(x, y) becomes a bracket around an "+" operator over the argument list, or
                // over a single range's cells, so the flattener prints "(x+y)". This needs the
                // call shape name, then brackets, then the comma list or the range.
                if (trans_Sum && aNode.Nodes[0].text.ToLower() == "sum")
                {
                    PNode sum = new PNode(aNode, "+", 0, aNode.FinishPos - aNode.StartPos);
                    sum.token = PNAdd;
                    // Only the first argument decides the shape. If it is a range, the bracket's
                    // children, range included, go under +, and the later recursion into sum
                    // expands that range into cells. Otherwise the comma node's children are used.
                    sum.Nodes = aNode.Nodes[1].Nodes[0].token == PNCellRange ? aNode.Nodes[1].Nodes : aNode.Nodes[1].Nodes[0].Nodes;
                    aNode.token = PNBracket2;
                    aNode.text = "()";
                    aNode.Nodes = new List<PNode> { sum };
                }

                if (trans_Math)
                {
                    string temp = aNode.Nodes[0].text.ToLower();
                    if (temp == "sin" || temp == "cos" || temp == "tan")
                    {
                        // SIN becomes Math.Sin: the first letter is uppercased and the rest
                        // lowercased.
                        aNode.Nodes[0].text = "Math." + aNode.Nodes[0].text.Substring(0, 1).ToUpper() + aNode.Nodes[0].text.Substring(1).ToLower();
                    }

                    if (trans_Arc)
                    {
                        if (temp == "atan" || temp == "acos" || temp == "asin")
                        {
                            // ATAN becomes Math.Arctan: the leading a is dropped and Arc put in
                            // front.
                            aNode.Nodes[0].text = "Math.Arc" + aNode.Nodes[0].text.Substring(1).ToLower();
                        }
                    }
                    else
                    {
                        if (temp == "atan" || temp == "acos" || temp == "asin")
                        {
                            // With trans_Arc off, ATAN becomes Math.Atan, cased like the
                            // trigonometric names above.
                            aNode.Nodes[0].text = "Math." + aNode.Nodes[0].text.Substring(0, 1).ToUpper() + aNode.Nodes[0].text.Substring(1).ToLower();
                        }
                    }

                }
                else if (trans_Arc )
                {
                    string temp = aNode.Nodes[0].text.ToLower();
                    if (temp == "atan" || temp == "acos" || temp == "asin")
                    {
                        // Without trans_Math the arc names get no Math. prefix: ACOS becomes
                        // Arccos.
                        aNode.Nodes[0].text = "Arc" + aNode.Nodes[0].text.Substring(1).ToLower();
                    }
                }

                 if (trans_Pi )
                {
                    string temp = aNode.Nodes[0].text.ToLower();
                    if (temp == "pi")
                    {
                        // PI() becomes a plain reference "Math.PI"; its child nodes stay, but the
                        // flattener then treats the node as a PNIdent.
                        aNode.token = PNIdent;
                        aNode.text = "Math.PI";
                    }
                }

                if (trans_const_Pi)
                {
                    string temp = aNode.Nodes[0].text.ToLower();
                    if (temp == "pi")
                    {
                        // The bare identifier PI is the form the Delphi helpers ask for.
                        aNode.text = "PI";
                        aNode.token = PNIdent;
                    }
                }

                if (trans_IF)
                {
                    // Only the call name changes; with trans_Bool, a = at the top of the
                    // condition, reached as bracket, comma list, first argument, becomes C#'s ==,
                    // and an = nested deeper in the condition is left alone.
                    if (aNode.Nodes[0].text.ToLower() == "if")
                    {
                        aNode.Nodes[0].text = "inlineIf";
                        if (trans_Bool)
                        {
                            if (aNode.Nodes[1].Nodes[0].Nodes[0].text == "=")
                            {
                                aNode.Nodes[1].Nodes[0].Nodes[0].text = "==";
                            }
                        }
                    }
                }

                if (trans_And)
                  {
                      // AND and SQRT are only renamed; their arguments are left as they are.
                      if (aNode.Nodes[0].text.ToLower() == "and")
                      {
                          aNode.Nodes[0].text = "inlineAnd";
  
                      }
                  }

                 if(trans_Sqrt)
                 {
                     if (aNode.Nodes[0].text.ToLower() == "sqrt")
                    {
                        aNode.Nodes[0].text = "SQRTFun";

                    }
                 }




            }




            #region Range


            // Each range child is replaced in place by one PNCell node per cell, row by row, so
            // B1:C2 becomes B1, C1, B2, C2, each carrying the sheet name explicitly. n moves past
            // each inserted cell so the scan resumes after them. An end row or column below the
            // start yields no cells.
            int n = 0;

            while (n < aNode.Nodes.Count)
            {
                if (aNode.Nodes[n].token == PNCellRange)
                {
                    PNode range = aNode.Nodes[n];
                    // Only the start corner's sheet text is read for the whole range.
                    string sheetname = range.Nodes[0].Nodes[0].text;
                    if (sheetname == "")
                    {
                        sheetname = homesheet.Name;
                    }


                    // Row text is converted with Convert.ToInt32, which throws on text that is not
                    // a whole number.
                    int startrow = Convert.ToInt32(range.Nodes[0].Nodes[2].text);
                    int endrow = Convert.ToInt32(range.Nodes[1].Nodes[2].text);

                    int startcol = ExcelTools.getIndexFromColumn(range.Nodes[0].Nodes[1].text);
                    int endcol = ExcelTools.getIndexFromColumn(range.Nodes[1].Nodes[1].text);

                    // The range is removed before the inserts so the new cells occupy its position
                    // among the siblings.
                    aNode.Nodes.Remove(aNode.Nodes[n]);



                    for (int irow = startrow; irow <= endrow; irow++)
                    {
                        for (int icol = startcol; icol <= endcol; icol++)
                        {

                            // getIndexFromColumn counts A as 2 and getColumnNameFromIndex counts A
                            // as 1, hence icol - 1.
                            // Cells are added only when a sheet with that exact name exists; with
                            // no such sheet the range simply disappears from the node.
                            foreach (Worksheet sheet in book.Worksheets)
                            {
                                if (sheet.Name == sheetname)
                                {
                                    PNode newnode = new PNode(aNode, "Cell", 0, aNode.FinishPos - aNode.StartPos);
                                    newnode.token = PNCell;
                                    newnode.Nodes.Add(new PNode(newnode, sheetname, 0, newnode.FinishPos));
                                    newnode.Nodes.Last().token = PNIdent;
                                    newnode.Nodes.Add(new PNode(newnode, ExcelTools.getColumnNameFromIndex(icol - 1), 0, newnode.FinishPos));
                                    newnode.Nodes.Last().token = PNIdent;
                                    newnode.Nodes.Add(new PNode(newnode, Convert.ToString(irow), 0, newnode.FinishPos));
                                    newnode.Nodes.Last().token = PNIdent;

                                    aNode.Nodes.Insert(n, newnode);
                                    n++;

                                }
                            }

                        }
                    }


                }
                else
                {
                    n++;
                }
            }
            
            
            #endregion




            // Storing the result back matters: with trans_Return a child expression node is
            // replaced by its own first child.
            for (int i = 0; i < aNode.Nodes.Count; i++)
            {
                aNode.Nodes[i] = TransformNodes(aNode.Nodes[i], book,homesheet);
            }
            return aNode;
        }



        /// <summary>
        /// Prints one function cell as a standalone VBA Function: its arguments become the
        /// parameter list, and the body assigns the formula to the function's name, which is how a
        /// VBA Function returns a value. trans_Sum is switched on and left on, and the other flags
        /// keep whatever values they hold. HandleProps and HandleCd are assigned before Flatten
        /// because HandleCell reads them during printing.
        /// </summary>
        public static string GenerateVB(Workbook book, FunProps props, CellDefs CD)
        {
            string args = "";
            foreach (Argument arg in props.Arguments)
            {
                if (args != "")
                {
                    args += ", ";
                }
                args += arg.Name.Replace(' ', '_');
            }

            string Body = "";


            trans_Sum = true;
            PNode node = ExcelParser.ExcelParser.ParseText(props.Formula);

            node = TransformNodes(node, book, props.parent.CellRef.Worksheet);

            HandleProps = props;
            HandleCd = CD;
            Body = Flatten.VBExpression(node, HandleCell);

            return String.Format("Function {0}({1})\n{0}{2}\nEnd Function\n\n", props.Name.Replace(' ', '_'), args, Body);


        }

        /// <summary>
        /// Same transform and printing as GenerateVB, but returns only the line made of the name
        /// followed by the flattened body; Gen_VBA collects these lines into one function.
        /// </summary>
        public static string GenerateVB_Expression(FunProps props, Workbook book, CellDefs CD)
        {
            string Body = "";

            trans_Sum = true;
            PNode node = ExcelParser.ExcelParser.ParseText(props.Formula);

            node = TransformNodes(node, book, props.parent.CellRef.Worksheet);
            HandleProps = props;
            HandleCd = CD;
            Body = Flatten.VBExpression(node, HandleCell);

            return String.Format("{0}{1}\n", props.Name.Replace(' ', '_'), Body);


        }


        public static string Gen_VBA_Fun(Cell FunCell, Workbook book, CellDefs CD)
        {
            FunProps props = (FunProps)FunCell.Props;


            return GenerateVB_Expression(props, book, CD);
        }

        /// <summary>
        /// Produces a VBA comment line (leading apostrophe) with the variable's name, displayed
        /// value and description, and no code.
        /// </summary>
        public static string Gen_VBA_Var(Cell VarCell, Workbook book)
        {
            return "'Variable: " + VarCell.Name + " = " + VarCell.CellRef.Text + " - " + VarCell.Props.Desc;
        }



        /// <summary>
        /// Builds one VBA Function for FunCell from its traced list. Every cell, variables
        /// included, becomes a parameter. The body holds one assignment per function cell and one
        /// comment line per variable, in dependency order. A FunCell that is not a function gives
        /// an empty string.
        /// </summary>
        public static string Gen_VBA(Cell FunCell, Workbook book, CellDefs CD)
        {
            string FuncTemplate = "Function {0}({1})\n{2}\nEnd Function\n\n";
            string Body = "";
            string Arguments = "";



            List<Cell> Ordered = TraceTree(FunCell, CD, book);
            if (Ordered == null) return "";

            string FinishName = Ordered.Last().Name;
            // While the body is built, the final cell's props carry the new name, so its line
            // assigns to the function itself; Total Check becomes MethodTotal_Check, and the old
            // name is put back afterwards.
            string NewName = "Method" + Ordered.Last().Name.Replace(" ", "_");
            Ordered[Ordered.Count - 1].Props.Name = NewName;



            for (int i = 0; i < Ordered.Count; i++)
            {
                if (Ordered[i].Type == CellType.Fun)
                {
                    Body += Gen_VBA_Fun(Ordered[i], book, CD) + "\n";
                }
                else
                {
                    Body += Gen_VBA_Var(Ordered[i], book) + "\n";
                }
            }

            Ordered.Last().Props.Name = FinishName;

            foreach (Cell C in Ordered)
            {
                if (Arguments == "")
                {
                    Arguments = C.Name.Replace(" ", "_");
                }
                else
                {
                    Arguments += ", " + C.Name.Replace(" ", "_");
                }

            }


            FuncTemplate = string.Format(FuncTemplate, NewName, Arguments, Body);



            return FuncTemplate;

        }

        /// <summary>
        /// Prints one function cell as a C# assignment statement: the name, the body and a
        /// semicolon. It turns on the C# rewrites: = in IF conditions to ==, SIN/COS/TAN and arc
        /// functions to Math calls, PI() to Math.PI, and SUM to additions. trans_Arc ends false, so
        /// ATAN becomes Math.Atan. All of these flags are cleared after printing.
        /// </summary>
        public static string GenerateCS_Expression(FunProps props, Workbook book, CellDefs CD)
        {
            string Body = "";

            trans_Colon = false;
            trans_Bool = true;
            trans_Math = true;
            trans_Sum = true;
            trans_Pi = true;
            trans_Arc = true;
            trans_Arc = false;
            PNode node = ExcelParser.ExcelParser.ParseText(props.Formula);

            node = TransformNodes(node, book, props.parent.CellRef.Worksheet);
            HandleProps = props;
            HandleCd = CD;
            Body = Flatten.VBExpression(node, HandleCell);


            trans_Pi = false;
            trans_Colon = false;
            trans_Bool = false;
            trans_Math = false;
            trans_Sum = false;
            trans_Arc = false;

            return String.Format("{0}{1};\n", props.Name.Replace(' ', '_'), Body);


        }

        /// <summary>
        /// Identical to GenerateCS_Expression except that references are printed through
        /// HandleCell_Struct.
        /// </summary>
        public static string GenerateCS_Expression_Struct(FunProps props, Workbook book, CellDefs CD)
        {
            string Body = "";

            trans_Colon = false;
            trans_Bool = true;
            trans_Math = true;
            trans_Sum = true;
            trans_Pi = true;
            trans_Arc = true;
            trans_Arc = false;
            PNode node = ExcelParser.ExcelParser.ParseText(props.Formula);

            node = TransformNodes(node, book, props.parent.CellRef.Worksheet);
            HandleProps = props;
            HandleCd = CD;
            Body = Flatten.VBExpression(node, HandleCell_Struct);


            trans_Pi = false;
            trans_Colon = false;
            trans_Bool = false;
            trans_Math = false;
            trans_Sum = false;
            trans_Arc = false;

            return String.Format("{0}{1};\n", props.Name.Replace(' ', '_'), Body);


        }

        /// <summary>
        /// Prints the final cell's formula as return X; trans_Return removes the expression node so
        /// only the right-hand side is printed, with the other C# rewrites as in
        /// GenerateCS_Expression.
        /// </summary>
        public static string GenerateCS_Return(FunProps props, Workbook book, CellDefs CD)
        {
            string Body = "";

            trans_Pi = true;
            trans_Colon = false;
            trans_Bool = true;
            trans_Math = true;
            trans_Sum = true;
            trans_Return = true;
            trans_Arc = false;

            PNode node = ExcelParser.ExcelParser.ParseText(props.Formula);
            node = TransformNodes(node, book, props.parent.CellRef.Worksheet);
            
            HandleProps = props;
            HandleCd = CD;
            Body = Flatten.VBExpression(node, HandleCell);

            trans_Arc = false;
            trans_Return = false;
            trans_Colon = false;
            trans_Bool = false;
            trans_Math = false;
            trans_Sum = false;
            trans_Pi = false;


            return String.Format("return {0};\n", Body);


        }





        public static string Gen_CS_Fun(Cell FunCell, Workbook book, CellDefs CD)
        {
            FunProps props = (FunProps)FunCell.Props;


            string Body = "";
            string result = GenerateCS_Expression(props, book, CD);


            // A // comment with the cell's name, displayed value and description precedes the
            // assignment statement.
            Body = "//Function: " + FunCell.Name +" = "+FunCell.CellRef.Text + " - " + FunCell.Props.Desc + "\n" + result;


            return Body;
        }

        public static string Gen_CS_Fun_Struct(Cell FunCell, Workbook book, CellDefs CD)
        {
            FunProps props = (FunProps)FunCell.Props;


            string Body = "";
            string result = GenerateCS_Expression_Struct(props, book, CD);



            // The output. prefix makes the assignment target the cell's field in the generated
            // outputs struct, and the comment also shows the cell's Sheet!Ref without $.
            Body = "//Function: " + FunCell.Name + " = " + FunCell.CellRef.Text + " - " + FunCell.Worksheet + "!" + FunCell.Ref.Replace("$", "") + " " + FunCell.Props.Desc+"\n" + "output." + result;


            return Body;
        }

        public static string Gen_CS_Return(Cell FunCell, Workbook book, CellDefs CD)
        {
            FunProps props = (FunProps)FunCell.Props;


            string Body = "";
            
            string result = GenerateCS_Return(props, book, CD);



            Body = "//RETURN: " + FunCell.Name + " = " + FunCell.CellRef.Text +" - " + FunCell.Props.Desc+"\n"+ result;


            return Body;
        }


        public static string Gen_CS_Var(Cell VarCell, Workbook book)
        {
            // Variables produce only a comment line; in the C# forms their values arrive as
            // parameters or input fields.
            return "//Variable: " + VarCell.Name + " = " + VarCell.CellRef.Text + " - " +  VarCell.Worksheet+"!"+ VarCell.Ref.Replace("$","") +" " +VarCell.Props.Desc;
        }



        /// <summary>
        /// Builds a C# method returning bool whose parameters are all traced cells as doubles, plus
        /// a test method that calls it with the sheet's current values. Every cell but the last
        /// contributes an assignment or a comment line. The last is printed through Gen_CS_Return
        /// as the method's return statement.
        /// </summary>
        public static string Gen_CSharp(Cell FunCell, Workbook book, CellDefs CD)
        {
            SourceGen.tracecount = 0;
            Generation.SetProgress("Generating C# Code", 0);
            //generates a function for a cell, then all child cells are evaluated to an 
            //argument of type double
            string FuncTemplate = "public bool {0}({1})\n{{\n{2}\n}}\n\npublic bool test_{0}()\n{{\n return {0}({3});\n}}\n\n";
            string Arguments = "";
            string Body = "";
            string Values = "";

            List<Cell> Ordered = TraceTree(FunCell, CD, book);
            if (Ordered == null) return "";
            Generation.SetProgress("Rendering code..", 90);
            string FinishName = Ordered.Last().Name;
            string NewName = "Method" + Ordered.Last().Name.Replace(" ", "_");
            // The renamed props last only through the loop below, which stops before the last
            // cell; NewName itself is what names the generated method.
            Ordered[Ordered.Count - 1].Props.Name = NewName;



            for (int i = 0; i < Ordered.Count - 1; i++)
            {
                if (Ordered[i].Type == CellType.Fun)
                {
                    Body += Gen_CS_Fun(Ordered[i], book, CD) + "\n";
                }
                else
                {
                    Body += Gen_CS_Var(Ordered[i], book) + "\n";
                }
            }



            Ordered.Last().Props.Name = FinishName;
            Body += Gen_CS_Return(Ordered.Last(), book, CD);



            foreach (Cell C in Ordered)
            {
                if (Arguments == "")
                {
                    Arguments = "double " + C.Name.Replace(" ", "_");
                }
                else
                {
                    Arguments += ", double " + C.Name.Replace(" ", "_");
                }

            }

            foreach (Cell C in Ordered)
            {
                // Test arguments are each cell's displayed text, in the same order as the
                // parameters: empty becomes 0, TRUE 1 and FALSE 0, so 2.5, empty and TRUE give
                // 2.5, 0, 1; other text goes in as written.
                string temp = C.CellRef.Text;
                if (temp == "") { temp = "0"; }
                if (temp == "TRUE") { temp = "1"; }
                if (temp == "FALSE") { temp = "0"; }
                if (Values == "")
                {
                    Values = temp;
                }
                else
                {
                    Values += ", " + temp;
                }

            }



            FuncTemplate = string.Format(FuncTemplate, NewName, Arguments, Body, Values);
            Generation.SetProgress("Generation Complete", 90);


            return FuncTemplate;

        }

        /// <summary>
        /// Builds C# with input and output structs. NewName_Inputs holds a double per non-function
        /// cell, and NewName_Outputs holds a double per earlier function cell plus a bool for the
        /// final cell. The method NewName fills an outputs value from an inputs value in dependency
        /// order. test_NewName sets each variable input to its displayed value and compares the
        /// final output field with the final cell's displayed value. A target named Pass Check
        /// gives MethodPass_Check_Inputs and MethodPass_Check_Outputs.
        /// </summary>
        public static string Gen_CSharp_Struct(Cell FunCell, Workbook book, CellDefs CD)
        {
            SourceGen.tracecount = 0;
            Generation.SetProgress("Generating C# Code", 0);


            string FuncTemplate = "public struct {0}_Inputs\n{{                                      \n     {4}\n }}\npublic struct {0}_Outputs\n{{       \n    {5}\n}}\n\npublic {0}_Outputs {0}({0}_Inputs input)\n{{\n {0}_Outputs output = new {0}_Outputs();\n{2}\nreturn output;\n}}\n\npublic bool test_{0}()\n{{\n{0}_Inputs input = new {0}_Inputs();\n{3}\n  return  {0}(input).{7}=={6};\n}}\n\n";
            string Arguments = "";
            string Body = "";
            string Inputs = "";
            string Outputs = "";
            string Values = "";

            List<Cell> Ordered = TraceTree(FunCell, CD, book);
            if (Ordered == null) return "";


            Generation.SetProgress("Structuring Code", 60);

            string FinishName = Ordered.Last().Name;
            string NewName = "Method" + Ordered.Last().Name.Replace(" ", "_");

            // Unlike Gen_CSharp, the last cell is printed like the others, as an assignment to its
            // output field, and the method returns the whole struct.
            for (int i = 0; i < Ordered.Count; i++)
            {
                if (Ordered[i].Type == CellType.Fun)
                {
                    Body += Gen_CS_Fun_Struct(Ordered[i], book, CD) + "\n";
                }
                else
                {
                    Body += Gen_CS_Var(Ordered[i], book) + "\n";
                }
            }

            Generation.SetProgress("Rendering Code", 70);

            Ordered.Last().Props.Name = FinishName;

            foreach (Cell C in Ordered)
            {
                if (C.Type != CellType.Fun)
                {
                    Inputs += "public double " + C.Name.Replace(" ", "_") + ";\n";
                }
            }
            // The break relies on FunCell being last, and on it appearing only once in Ordered.
            foreach (Cell C in Ordered)
            {
                if (C == Ordered.Last())
                {
                    break;
                }
                if (C.Type == CellType.Fun)
                {
                    Outputs += "public double " + C.Name.Replace(" ", "_") + ";\n";
                }
            }
            Outputs += "public bool " + Ordered.Last().Name.Replace(" ", "_") + ";\n";

            foreach (Cell C in Ordered)
            {
                if (C == Ordered.Last())
                {
                    break;
                }
                if (C.Type == CellType.Var)
                {
                    // Same value mapping as Gen_CSharp: empty and FALSE become 0, TRUE becomes 1.
                    string temp = C.CellRef.Text;
                    if (temp == "") { temp = "0"; }
                    if (temp == "TRUE") { temp = "1"; }
                    if (temp == "FALSE") { temp = "0"; }
                    Values += "input." + C.Name.Replace(" ", "_") + " = " + temp + ";\n";
                }
            }



            // The expected value is the final cell's displayed text, placed directly into the ==
            // comparison in the test; TRUE or FALSE becomes the C# literal.
            string expected = Ordered.Last().CellRef.Text;
            if (expected == "TRUE") { expected = "true"; }
            if (expected == "FALSE") { expected = "false"; }
            Generation.SetProgress("Formatting", 90);



            // Placeholders: {0} NewName, {2} body, {3} input assignments, {4} input fields, {5}
            // output fields, {6} expected value, {7} the final field's name.
            FuncTemplate = string.Format(FuncTemplate, NewName, Arguments, Body, Values, Inputs, Outputs, expected, Ordered.Last().Name.Replace(" ", "_"));

            Generation.SetProgress("Generation Complete", 100);
            return FuncTemplate;

        }

        public static string Gen_CSharp_All(Workbook book, CellDefs CD)
        {
            return "";
        }

        /// <summary>
        /// Prints one function cell as a Pascal assignment to its outputs field. The expression
        /// node turns into :=, PI() into PI, arc functions into Arcsin, Arccos or Arctan, AND into
        /// inlineAnd and SUM into additions. An = inside IF stays as Pascal's equality. The flags
        /// are cleared right after TransformNodes, before printing, and references go through
        /// HandleCell_Struct.
        /// </summary>
        public static string GenerateDelphi_Expression_Struct(FunProps props, Workbook book, CellDefs CD)
        {
            string Body = "";


            PNode node = ExcelParser.ExcelParser.ParseText(props.Formula);
            trans_Colon = true;
            trans_Bool = false;
            trans_Math = false;
            trans_Sum = true;
            trans_const_Pi = true;
            trans_Arc = true;
            trans_And = true;
            node = TransformNodes(node, book, props.parent.CellRef.Worksheet);
            trans_Arc = false;
            trans_const_Pi = false;
            trans_Colon = false;
            trans_Bool = false;
            trans_Math = false;
            trans_Sum = false;
            trans_And = false;
            HandleProps = props;
            HandleCd = CD;
            Body = Flatten.VBExpression(node, HandleCell_Struct);


            return String.Format("output.{0}{1};\n", props.Name.Replace(' ', '_'), Body);


        }

        /// <summary>
        /// Same Delphi rewrites as the struct form, but printed through HandleCell and without the
        /// output. prefix.
        /// </summary>
        public static string GenerateDelphi_Expression(FunProps props, Workbook book, CellDefs CD)
        {
            string Body = "";


            PNode node = ExcelParser.ExcelParser.ParseText(props.Formula);
            trans_Colon = true;
            trans_Bool = false;
            trans_Math = false;
            trans_Sum = true;
            trans_const_Pi = true;
            trans_Arc = true;
            trans_And = true;
            node = TransformNodes(node, book, props.parent.CellRef.Worksheet);
            trans_Arc = false;
            trans_const_Pi = false;
            trans_Colon = false;
            trans_Bool = false;
            trans_Math = false;
            trans_Sum = false;
            trans_And = false;
            HandleProps = props;
            HandleCd = CD;
            Body = Flatten.VBExpression(node,HandleCell);


            return String.Format("{0}{1};\n", props.Name.Replace(' ', '_'), Body);


        }



        public static string Gen_Delphi_Fun_Struct(Cell FunCell, Workbook book, CellDefs CD)
        {
            FunProps props = (FunProps)FunCell.Props;

            // The comment line carries the cell's Sheet!Ref without $, as in the C# struct form.
            string Body = "//Function: " + FunCell.Name + " = " + FunCell.CellRef.Text + " - " + FunCell.Worksheet + "!" + FunCell.Ref.Replace("$", "") + " " + FunCell.Props.Desc + "\n" ;
            Body = Body + GenerateDelphi_Expression_Struct(props, book, CD);


            return Body;
        }

        public static string Gen_Delphi_Fun(Cell FunCell, Workbook book, CellDefs CD)
        {
            FunProps props = (FunProps)FunCell.Props;

            string Body = "//Function: " + FunCell.Name + " = " + FunCell.CellRef.Text + " - " + FunCell.Props.Desc + "\n";
            Body = Body + GenerateDelphi_Expression(props, book, CD);


            return Body;
        }





        public static string Gen_Delphi_Var(Cell VarCell, Workbook book)
        {
            return "//Variable: " + VarCell.Name + " = " + VarCell.CellRef.Text + " - " + VarCell.Worksheet + "!" + VarCell.Ref.Replace("$", "") + " " + VarCell.Props.Desc;
        }



        /// <summary>
        /// Builds a Pascal function returning boolean whose parameters are all traced cells,
        /// declared together as a, b, c :double, plus a test function that calls it with the
        /// sheet's displayed values. Unlike Gen_CSharp, every cell including the last is printed as
        /// an assignment. The last one, renamed to NewName for the loop, assigns to the function
        /// name, which sets a Pascal function's result.
        /// </summary>
        public static string Gen_Delphi(Cell FunCell, Workbook book, CellDefs CD)
        {
            SourceGen.tracecount = 0;
            Generation.SetProgress("Generating Delphi Code",0);
            //generates a function for a cell, then all child cells are evaluated to an 
            //argument of type double

            string FuncTemplate = "function {0}({1} :double) : boolean;\nbegin\n{2}\nend;\n\nfunction test_{0}():boolean;\nbegin\n result:= {0}({3});\nend;\n\n";
            string Arguments = "";
            string Body = "";
            string Values = "";

            List<Cell> Ordered = TraceTree(FunCell, CD, book);
            if (Ordered == null) return "";
            Generation.SetProgress("Rendering code..", 90);


            string FinishName = Ordered.Last().Name;
            string NewName = "Method" + Ordered.Last().Name.Replace(" ", "_");
            Ordered[Ordered.Count - 1].Props.Name = NewName;



            for (int i = 0; i < Ordered.Count; i++)
            {
                if (Ordered[i].Type == CellType.Fun)
                {
                    Body += Gen_Delphi_Fun(Ordered[i], book, CD) + "\n";
                }
                else
                {
                    Body += Gen_Delphi_Var(Ordered[i], book) + "\n";
                }
            }



            Ordered.Last().Props.Name = FinishName;



            foreach (Cell C in Ordered)
            {
                if (Arguments == "")
                {
                    Arguments =  C.Name.Replace(" ", "_");
                }
                else
                {
                    Arguments += ", " + C.Name.Replace(" ", "_");
                }

            }

            // Same value mapping as Gen_CSharp: empty and FALSE become 0, TRUE becomes 1, in
            // parameter order.
            foreach (Cell C in Ordered)
            {
                string temp = C.CellRef.Text;
                if (temp == "") { temp = "0"; }
                if (temp == "TRUE") { temp = "1"; }
                if (temp == "FALSE") { temp = "0"; }
                if (Values == "")
                {
                    Values = temp;
                }
                else
                {
                    Values += ", " + temp;
                }

            }



            FuncTemplate = string.Format(FuncTemplate, NewName, Arguments, Body, Values);

            Generation.SetProgress("Generation complete.", 90);

            return FuncTemplate;

        }

        /// <summary>
        /// Pascal counterpart of Gen_CSharp_Struct: NewName_Inputs and NewName_Outputs records, a
        /// function that fills an output record from an input record, and a test that sets input
        /// fields with := and compares the final output field with the expected value using =.
        /// </summary>
        public static string Gen_Delphi_Struct(Cell FunCell, Workbook book, CellDefs CD)
        {
            SourceGen.tracecount = 0;
            Generation.SetProgress("Generating Delphi Struct Code...", 0);

            string FuncTemplate = "{0}_Inputs = record\n     {4}\n end;\n{0}_Outputs = record\n    {5}\nend;\n\nfunction {0}(input:{0}_Inputs) : {0}_Outputs;\nvar\noutput:{0}_Outputs;\nbegin\n{2}\n result:=output;\nend;\n\nfunction test_{0}():boolean;\nvar\ninput:{0}_Inputs;\nbegin\n\n{3}\n  result:={0}(input).{7}={6};\nend;\n\n";
            string Arguments = "";
            string Body = "";
            string Inputs = "";
            string Outputs = "";
            string Values = "";

            List<Cell> Ordered = TraceTree(FunCell, CD, book);
            if (Ordered == null) return "";
            Generation.SetProgress("Rendering code..", 90);


            string FinishName = Ordered.Last().Name;
            string NewName = "Method" + Ordered.Last().Name.Replace(" ", "_");

            for (int i = 0; i < Ordered.Count; i++)
            {
                if (Ordered[i].Type == CellType.Fun)
                {
                    Body += Gen_Delphi_Fun_Struct(Ordered[i], book, CD) + "\n";
                }
                else
                {
                    Body += Gen_Delphi_Var(Ordered[i], book) + "\n";
                }
            }

            Ordered.Last().Props.Name = FinishName;

            foreach (Cell C in Ordered)
            {
                if (C.Type != CellType.Fun)
                {
                    Inputs += C.Name.Replace(" ", "_") + ": double;\n";
                }
            }
            foreach (Cell C in Ordered)
            {
                if (C == Ordered.Last())
                {
                    break;
                }
                if (C.Type == CellType.Fun)
                {
                    Outputs +=  C.Name.Replace(" ", "_") + ": double;\n";
                }
            }
            // Only the final cell's field is boolean; every other output field is double.
            Outputs += Ordered.Last().Name.Replace(" ", "_") + ":boolean;\n";

            foreach (Cell C in Ordered)
            {
                if (C == Ordered.Last())
                {
                    break;
                }
                if (C.Type == CellType.Var)
                {
                    string temp = C.CellRef.Text;
                    if (temp == "") { temp = "0"; }
                    if (temp == "TRUE") { temp = "1"; }
                    if (temp == "FALSE") { temp = "0"; }
                    Values += "input." + C.Name.Replace(" ", "_") + " := " + temp + ";\n";
                }
            }


            // The displayed text goes into the test unchanged; Pascal is case-insensitive, so TRUE
            // and FALSE read as its boolean constants.
            string expected = Ordered.Last().CellRef.Text;
            
            

            FuncTemplate = string.Format(FuncTemplate, NewName, Arguments, Body, Values, Inputs, Outputs, expected, Ordered.Last().Name.Replace(" ", "_"));

            Generation.SetProgress("Generation Complete",100);
            return FuncTemplate;

        }


    }
}
