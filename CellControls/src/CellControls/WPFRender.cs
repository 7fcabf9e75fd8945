/*
 * Turns a parsed formula tree into nested controls. RenderNode picks a control type from each
 * node's token, and that control's ParseNode calls RenderNode again for its children, so the whole
 * tree is built recursively. Every control gets the same MouseDown handler, which forwards clicks
 * to the host through static events.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ExcelParser;
using static ExcelParser.ExcelParser;

namespace CellControls {
	public static class WPFRender {
		/// <summary>
		/// A right-click or double-click on a CellGrid raises CellClicked with its node; any other
		/// press raises ControlClicked with the control.
		/// </summary>
		private static void PControl_MouseDown(Object sender, MouseButtonEventArgs e) {
			if (sender is CellGrid && (e.RightButton == MouseButtonState.Pressed || e.ClickCount == 2)) {
				PControl ctrl = sender as PControl;
				if (CellClicked != null)
					CellClicked(ctrl.ExcelNode, false);
			} else {
				if (ControlClicked != null)
					ControlClicked(sender as PControl);
			}
			// Marking the event handled stops the bubbling MouseDown, so only the innermost block
			// reports a click rather than every enclosing one.
			e.Handled = true;
		}

		public delegate void CellClick(ExcelParser.PNode aCell,bool Peek);
		public static event CellClick CellClicked;

		public delegate void ControlClick(PControl aControl);
		public static event ControlClick ControlClicked;

		public delegate void CellInit(PNode aCell);
		public static event CellInit CellInitialize;
		public static void InitCell(PNode aCell) {
			if (CellInitialize != null)
				CellInitialize(aCell);
		}

		public static PControl RenderNode(ExcelParser.PNode aNode) {
			PControl pc = null;
			switch (aNode.token) {
				case PNExpression:
					// Expression nodes are wrappers, so their single child is rendered instead.
					return RenderNode(aNode.Nodes[0]);
				case PNAdd:
				{
					pc = new PCExpression();
					pc.ParseNode(aNode);
					break;
				}
				case PNUnary:
				{
					pc = new PCFunction();
					pc.ParseNode(aNode);
					pc.ExcelNode = aNode;
					break;
				}
				case PNCellRange:
				{
					pc = new PCExpression();
					(pc as PCExpression).ParseRange(aNode);
					break;
				}
				case PNCell:
				{
					pc = new CellGrid();
					pc.ParseNode(aNode);
					pc.Width = double.NaN;
					pc.Height = double.NaN;
					break;
				}
				case PNFunc:
				{
					// PI matches case-sensitively, while if and power ignore case.
					if (aNode.Nodes[0].text == "PI") {
						pc = new PControl();
						pc.RenderLabel("Π");
						pc.ExcelNode= aNode;
					} else if (aNode.Nodes[0].text.ToLower() == "if") {
						pc = new PCIfFun();
						pc.ParseNode(aNode);
						pc.ExcelNode = aNode;
					} else if (aNode.Nodes[0].text.ToLower() == "power") {
						pc = new PCExponential();
						// Passing the argument list's inner node lets PCExponential read the base
						// and exponent as its first two children.
						pc.ParseNode(aNode.Nodes[1].Nodes[0]);
						pc.ExcelNode = aNode;
					} else {
						pc = new PCFunction();
						pc.ParseNode(aNode);
					}
					break;
				}
				case PNParam:
				{
					pc = new PCExpression();
					(pc as PCExpression).ParseBrack(aNode.Nodes[0]);
					break;
				}
				case PNExpr:
				{
					pc = new PCExpression();
					pc.ParseNode(aNode);
					break;
				}
				case PNRela: {
					pc = new PCExpression();
					pc.ParseNode(aNode);
					break;
				}
				case PNBracket2: {
					pc = new PCBrackets();
					// Mode false is used only when this node is the second child of a root node;
					// every other position uses true.
					if (aNode.Parent.Parent == null && aNode.Parent.Nodes.IndexOf(aNode) == 1) {
						(pc as PCBrackets).ParseBrack(aNode,false);
					} else {
						(pc as PCBrackets).ParseBrack(aNode,true);
					}
					break;
				}
				case PNMult: {
					if (aNode.text == "/") {
						pc = new PCDivide();
						pc.ParseNode(aNode);
					} else if (aNode.text == "^") {
						pc = new PCExponential();
						pc.ParseNode(aNode);
					} else {
						pc = new PCExpression();
						pc.ParseNode(aNode);
					}
					break;
				}
				default: {
					pc = new PControl();
					pc.ParseNode(aNode);
					break;
				}
			}
			if (pc != null) {
				pc.MouseDown += new MouseButtonEventHandler(PControl_MouseDown);
				// Cell controls keep their own cursor; all others show an I-beam.
				if (aNode.token != PNCell)
					pc.Cursor = Cursors.IBeam;
			}
			return pc;
		}
	}
}
