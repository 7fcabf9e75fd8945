/*
 * Builds a project with one block, one mesh and one panel whose courses follow the course string,
 * and prints the panel's design figures. It then saves the project to a case with
 * ProjectCaseLoader.GetProjectCase and rebuilds it with SetProjectCase, printing the same figures
 * so the two can be compared. Build fills the panel's courses and adds the panel to the project
 * before it reads MinGridLength, and it sets the grid lengths before it reads MinFootingDepth. The
 * exit code is 2 for bad arguments, 1 when reloading gives null and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElvaTec;
using XMSTools;
using ZensaLia;

namespace WallDesign
{
    /// <summary>
    /// Builds a one-panel wall project from the command line, prints its design figures, sends it
    /// through ProjectCaseLoader.GetProjectCase and SetProjectCase, and prints the reloaded figures.
    /// </summary>
    static class Program
    {
        const string Usage =
            "usage: WallDesign <code> <height mm> <length mm> <courses>\n" +
            "  code     design code: NCMA, AS4678, BS8006 or RTA\n" +
            "  courses  one letter per 200 mm course, bottom first: G gridded, - plain (e.g. G-G-G-)";

        static int Main(string[] args)
        {
            double height = 0, length = 0;
            // Rejects anything but exactly four arguments, a height or length that does not parse
            // under the invariant culture ("2400.5", not "2400,5") or is not above zero, and a
            // course string that is empty or holds any character but G and -. Trim strips only
            // from both ends, so "G-x-G" leaves "x" and is rejected, while "G--G" leaves nothing
            // and passes.
            if (args.Length != 4 || !double.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out height) || height <= 0
                || !double.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out length) || length <= 0
                || args[3].Length == 0 || args[3].Trim('G', '-').Length != 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Project project = Build(args[0], height, length, args[3]);
            Print("Built", project);

            // Saves the project to a case and builds a new project from it; a null result ends the
            // run with exit code 1.
            TUCase saved = ProjectCaseLoader.GetProjectCase(project);
            Project reloaded = ProjectCaseLoader.SetProjectCase(saved);
            if (reloaded == null) return 1;
            Print("Reloaded through GetProjectCase and SetProjectCase", reloaded);
            return 0;
        }

        /// <summary>
        /// Every curve built here shares the empty name and the constants 11 and 7; only the three
        /// y values and the two m values vary.
        /// </summary>
        static Formula Curve(double y1, double y2, double y3, double m1, double m2)
        {
            var f = new Formula();
            f.Add(new FormulaEntry("", 11, 7, y1, y2, y3, m1, m2));
            return f;
        }

        static Project Build(string code, double height, double length, string courses)
        {
            // One 200 mm block and one mesh, with shear and connection curves against wall weight.
            var block = new Unit { ID = 7, Name = "Block", Desc = "200 mm block", Height = 200, Width = 300, Length = 400,
                Density = 20, ShearP = Curve(12, 22, 32, 40, 8), ShearD = Curve(10, 20, 30, 45, 10) };
            // The one block fills every role of the group and is also added to its list.
            var group = new UnitGroup { ID = 3, Name = "Standard", Full = block, Half = block, Cap = block, Fnd = block };
            group.Add(block);
            var mesh = new Grid { ID = 11, Name = "Mesh 11", Desc = "geogrid", Enabled = true,
                ConnU = Curve(5, 15, 25, 30, 5), ConnS = Curve(4, 14, 24, 20, 4), ShearP = Curve(0, 0, 0, 0, 0), ShearD = Curve(0, 0, 0, 0, 0) };
            mesh.Factors.Add(new Factor("Rc", 0, 0.8, 1));
            var meshGroup = new GridGroup { ID = 5, Name = "Geogrids" };
            meshGroup.GridList.Add(mesh);
            var maker = new GridMft { ID = 2, Name = "Maker" };
            maker.GridGroups.Add(meshGroup);
            var system = new WallSystem { ID = 1, Name = "Block wall" };
            system.UnitList.Add(block);
            system.UnitGroups.Add(group);
            system.GridMfts.Add(maker);

            var project = new Project { CalcEngineName = code, WallSystem = system, GridMft = maker, GridGroup = meshGroup,
                Description = "Example wall", CreatedOn = DateTime.Today.ToString("yyyy-MM-dd"), RevisedOn = DateTime.Today.ToString("yyyy-MM-dd") };
            // Eighteen analysis flags, A1 to A18, all off.
            for (int i = 1; i <= 18; i++) project.AnalysisList.Add(new KeyValuePair<string, bool>("A" + i, false));
            project.Grids.Add(new KeyValuePair<Grid, bool>(mesh, true));
            // Retained soil at the wall top, sloping up behind it from 600 mm to 1000 mm above.
            project.Soil.GradeLine.Add(new SoilGrade(0, 0, height, height + 600, 0, 0, 0, 0, 0, 0, 0));
            project.Soil.GradeLine.Add(new SoilGrade(length, 0, height, height + 1000, 0, 0, 0, 0, 0, 0, 0));

            var panel = new Panel(project) { Height = height, Length = length, WallingGroup = group, GridRatio = 0.7, FootRatio = 0.1, SoilAngle = 26 };
            panel.PadRftMesh = mesh;
            // One course per character, bottom first: "G-G" gives three courses, with grid on the
            // first and third.
            foreach (char c in courses)
                panel.Units.Add(new PanelUnit(panel) { WallUnit = block, Grid = mesh, GridPresent = c == 'G' });
            project.Panels.Add(panel);
            // Grids take the design minimum length; the footing its minimum depth.
            double gridLength = panel.MinGridLength;
            // Only gridded courses get a length; plain courses keep whatever PanelUnit starts
            // with.
            foreach (PanelUnit course in panel.Units)
                if (course.GridPresent) course.GridLength = gridLength;
            panel.FootingDepth = panel.MinFootingDepth;
            return project;
        }

        static void Print(string title, Project project)
        {
            // Reads only the first panel; Build makes exactly one.
            Panel p = project.Panels[0];
            Console.WriteLine($"{title}: {project.CalcEngineName}, panel {p.Height} x {p.Length} mm, {p.Units.Count} courses");
            Console.WriteLine($"  MinGridLength    {p.MinGridLength:0.#} mm");
            Console.WriteLine($"  MinFootingDepth  {p.MinFootingDepth:0.#} mm");
            Console.WriteLine($"  BrokenSlope      {Degrees(p.BrokenSlope)}");
            Console.WriteLine($"  Soil heights     lower {p.LowerSoilHeight.MinValue:0}..{p.LowerSoilHeight.MaxValue:0}, upper 1 {p.UpperSoilHeight1.MinValue:0}..{p.UpperSoilHeight1.MaxValue:0}, upper 2 {p.UpperSoilHeight2.MinValue:0}..{p.UpperSoilHeight2.MaxValue:0} mm");
            Console.WriteLine($"  GridCount {p.GridCount()}, base length {p.GetBaseLength():0.#} mm");
            Console.WriteLine("  course  RftHeight  grid      ACn  ACnSum      WW   Shear  Connection");
            // Lists courses top first but numbers them from 1 at the bottom, so four courses print
            // as 4, 3, 2, 1.
            for (int i = p.Units.Count - 1; i >= 0; i--)
            {
                PanelUnit u = p.Units[i];
                TNcmaCalc n = u.CalculatedNCMA;
                // A gridded course is labelled top, then bottom, in that order of checks, else
                // yes; a plain course shows -.
                string grid = u.GridPresent ? (u.IsTopGrid() ? "top" : u.IsBotGrid() ? "bottom" : "yes") : "-";
                Console.WriteLine($"  {i + 1,6}  {u.RftHeight,9:0}  {grid,-6}  {n.ACn(),6:0.000}  {n.ACnSum(),6:0.000}  {n.WW(),6:0.00}  {n.Shear(),6:0.00}  {n.Connection(),10:0.00}");
            }
        }

        static string Degrees(string slope)
        {
            double d;
            // BrokenSlope is text; if it parses as a number under the current culture it is shown
            // with two decimals, as "12.3456" gives "12.35 deg", and otherwise it is printed as it
            // stands.
            return double.TryParse(slope, out d) ? d.ToString("0.00") + " deg" : slope;
        }
    }
}
