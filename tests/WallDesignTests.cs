using System;
using System.Collections.Generic;
using ElvaTec;
using Xunit;
using ZensaLia;

namespace Tests
{
    /// <summary>
    /// Builds small wall projects: one 200 mm block (300 mm wide, density 20), one mesh with two
    /// factors, a mesh maker and group around it, and panels of stacked courses.
    /// </summary>
    internal static class Walls
    {
        public static Formula Curve(int unitId, double y1, double y2, double y3, double m1, double m2)
        {
            var f = new Formula();
            f.Add(new FormulaEntry("BS", 11, unitId, y1, y2, y3, m1, m2));
            return f;
        }

        public static Project NewProject(string code)
        {
            var unit = new Unit { Name = "Block", Desc = "block", ID = 7, Height = 200, Width = 300, Length = 400, Density = 20,
                SetBack = 10, SetBackAngle = 3, ShearP = Curve(7, 12, 22, 32, 40, 8), ShearD = Curve(7, 10, 20, 30, 45, 10) };
            var group = new UnitGroup { Name = "Std", ID = 3, Full = unit, Half = unit, Cap = unit, Fnd = unit };
            group.Add(unit);
            var grid = new Grid { ID = 11, Name = "G11", Desc = "mesh", Calcs = "NCMA", TB = 40, Enabled = true,
                ConnU = Curve(7, 5, 15, 25, 30, 5), ConnS = Curve(7, 4, 14, 24, 20, 4), ShearP = Curve(7, 1, 2, 3, 4, 5), ShearD = Curve(7, 2, 3, 4, 5, 6) };
            grid.Factors.Add(new Factor("Rc", 0, 0.8, 0));
            grid.Factors.Add(new Factor("fd", 0, 0.95, 0));
            var gridGroup = new GridGroup { ID = 5, Name = "GG", Desc = "group" };
            gridGroup.GridList.Add(grid);
            var mft = new GridMft { ID = 2, Name = "Mft", Desc = "maker" };
            mft.GridGroups.Add(gridGroup);
            var ws = new WallSystem { Name = "Sys", Desc = "system", ID = 1 };
            ws.UnitList.Add(unit);
            ws.UnitGroups.Add(group);
            ws.GridMfts.Add(mft);

            var p = new Project { CalcEngineName = code, WallSystem = ws, GridMft = mft, GridGroup = gridGroup,
                Description = "Demo wall", ProjectNo = "P-1", CreatedOn = "2024-01-02", RevisedOn = "2024-03-04" };
            for (int i = 1; i <= 18; i++) p.AnalysisList.Add(new KeyValuePair<string, bool>("A" + i, i % 2 == 0));
            p.Grids.Add(new KeyValuePair<Grid, bool>(grid, true));
            p.PartialFactors.Add(new Factor("BoolAbu", 0, 0, 1));
            return p;
        }

        /// <summary>
        /// Adds a panel whose courses are given bottom first: 'G' a gridded course, '-' a plain one.
        /// </summary>
        public static Panel AddPanel(Project p, double height, double length, string courses)
        {
            Grid grid = p.GridGroup.GridList[0];
            var panel = new Panel(p) { Height = height, Length = length, WallingGroup = p.WallSystem.UnitGroups[0], GridRatio = 0.7 };
            panel.PadRftMesh = grid;
            foreach (char c in courses)
                panel.Units.Add(new PanelUnit(panel) { WallUnit = panel.WallingGroup.Full, Grid = grid, GridPresent = c == 'G' });
            p.Panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// Grade points at 0, 3000 and 12000 mm, upper levels around 1.2 m and 2 m.
        /// </summary>
        public static void AddGradeLine(Project p)
        {
            p.Soil.GradeLine.Add(new SoilGrade(0, 100, 1300, 1800, 5, 2, 3, 400, 600, 10, 250));
            p.Soil.GradeLine.Add(new SoilGrade(3000, 0, 1200, 2000, 6, 4, 5, 800, 900, 12, 300));
            p.Soil.GradeLine.Add(new SoilGrade(12000, 300, 1500, 2400, 7, 6, 7, 1000, 1100, 14, 350));
        }
    }

    public class WallDesignTests
    {
        // Grade levels come from intersecting a near-vertical probe line, good to a fraction of a mm.
        const double Mm = 0.5;

        // One row per design-code branch of MinGridLength (getter and zero default) and
        // MinFootingDepth. Panel: H 12000, grid ratio 0.5, no grade line; footing: user 200,
        // ratio 0.1 over a 3000 mm soil rise (2999 after the 1 mm), so 299.9 unless BS8006 lifts
        // it to 450.
        [Theory]
        [InlineData("NCMA", PanelType.Wall, 0, false, 6000, 7200, 299.9)]
        [InlineData("AS4678", PanelType.Wall, 0, false, 6000, 7200, 299.9)]
        [InlineData("NCMA", PanelType.Wall, 0, true, 0, 7200, 299.9)]
        [InlineData("BS8006", PanelType.Wall, 0, false, 6000, 3000, 450)]
        [InlineData("BS8006", PanelType.Abutment, 0, false, 10400, 10400, 450)]
        [InlineData("RTA", PanelType.Wall, 1, false, 7200, 0, 299.9)]
        [InlineData("RTA", PanelType.Wall, 0, false, 8200, 0, 299.9)]
        public void DesignFiguresFollowTheDesignCode(string code, PanelType type, double boolAbu, bool disableRatio,
            double minGrid, double gridDefault, double minFoot)
        {
            Project p = Walls.NewProject(code);
            p.PartialFactors[0] = new Factor("BoolAbu", 0, boolAbu, 1);
            p.DisableRatio = disableRatio;
            p.Soil.GradeLine.Add(new SoilGrade(0, 0, 3000, 3000, 0, 0, 0, 0, 0, 0, 0));
            p.Soil.GradeLine.Add(new SoilGrade(20000, 0, 3000, 3000, 0, 0, 0, 0, 0, 0, 0));
            Panel panel = Walls.AddPanel(p, 12000, 6000, "G--G");
            panel.PanelType = type;
            panel.GridRatio = 0.5;
            panel.FootRatio = 0.1;
            panel.MinFootingDepth = 200;

            Assert.Equal(minGrid, panel.MinGridLength, 6);
            Assert.Equal(minFoot, panel.MinFootingDepth, 6);
            Assert.Equal(200, panel.FootingDepth);

            // Zero stores the design code's default minimum and lengthens the short grids to it.
            panel.MinGridLength = 0;
            Assert.Equal(gridDefault, panel._MinGridLength, 6);
            Assert.All(panel.Units, u => Assert.Equal(gridDefault, u.GridLength, 6));
            // A set minimum is kept raw; grids already longer stay as they are.
            panel.Units[0].GridLength = 20000;
            panel.MinGridLength = 11000;
            Assert.Equal(new[] { 20000.0, 11000, 11000, 11000 }, panel.Units.ConvertAll(u => u.GridLength).ToArray());
        }

        [Fact]
        public void ToeSlopeDeepensTheFootingAndARaisedMinimumLiftsIt()
        {
            Panel panel = Walls.AddPanel(Walls.NewProject("NCMA"), 1200, 6000, "G");
            panel.ToeOffset = 400;
            panel.ToeSlope = 20;
            Assert.Equal(600 * Math.Tan(20 * 3.14 / 180), panel.MinFootingDepth, 6);
            panel.MinFootingDepth = 500;
            Assert.Equal(500, panel.FootingDepth);
            panel.MinFootingDepth = 100;
            Assert.Equal(500, panel.FootingDepth);
        }

        [Fact]
        public void CoursesGridsAndNcmaValues()
        {
            Project p = Walls.NewProject("NCMA");
            Panel panel = Walls.AddPanel(p, 1200, 6000, "G-G-G-");
            for (int i = 0; i < 6; i++) panel.Units[i].GridLength = 1000 + 100 * i;
            PanelUnit[] u = panel.Units.ToArray();

            Assert.Equal(new[] { 0.0, 200, 400, 600, 800, 1000 }, Array.ConvertAll(u, x => x.RftHeight));
            Assert.Equal(3, panel.GridCount());
            Assert.Equal(1400, panel.GetBaseLength());
            Assert.False(panel.GravityPanel);
            Assert.True(u[0].IsBotGrid() && !u[0].IsTopGrid() && u[0].IsBotUnit());
            Assert.True(u[4].IsTopGrid() && !u[4].IsBotGrid() && !u[4].IsTopUnit());
            Assert.False(u[5].IsTopGrid() || u[5].IsBotGrid());
            Assert.True(u[5].IsTopUnit());
            Assert.Equal(3, u[3].UnitIndex());

            // Grids at 0, 0.4 and 0.8 m of a 1.2 m wall share it 0.2 / 0.4 / 0.6.
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2 }, Array.ConvertAll(u, x => x.CalculatedNCMA.GridPos()));
            Assert.Equal(0.2, u[0].CalculatedNCMA.ACn(), 9);
            // Caching on from the start still computes the first value.
            u[2].CalculatedNCMA.cacheAcn = true;
            Assert.Equal(0.4, u[2].CalculatedNCMA.ACn(), 9);
            Assert.Equal(0.6, u[4].CalculatedNCMA.ACn(), 9);
            Assert.Equal(1.1, u[0].CalculatedNCMA.ACnSum(), 9);
            Assert.Equal(0.8, u[2].CalculatedNCMA.ACnSum(), 9);
            Assert.Equal(0.3, u[4].CalculatedNCMA.ACnSum(), 9);
            Assert.Equal(0.6, u[4].CalculatedNCMA.ACnBelowSum(), 9);

            // WW at course 2: 0.8 m * 0.3 m * 20 = 4.8; both curves are on their first slope there.
            Assert.Equal(4.8, u[2].CalculatedNCMA.WW(), 9);
            Assert.Equal(4.8 + 10, u[2].CalculatedNCMA.Shear(), 9);
            Assert.Equal(Math.Tan(Math.PI / 6) * 4.8 + 5, u[2].CalculatedNCMA.Connection(), 9);
            Assert.Equal(0, u[3].CalculatedNCMA.Connection());

            // A pad counts as a grid but leaves the courses' shares as they were; clearing to a
            // gravity panel drops every grid and the pad.
            panel.PadRftPresent = true;
            Assert.Equal(4, panel.GridCount());
            Assert.Equal(0.6, u[4].CalculatedNCMA.ACn(), 9);
            Assert.Equal(0.3, u[4].CalculatedNCMA.ACnSum(), 9);
            panel.GravityPanel = true;
            Assert.Equal(0, panel.GridCount());
            Assert.True(panel.GravityPanel);
        }

        [Fact]
        public void FormulaCurveHasThreeSegments()
        {
            Formula f = Walls.Curve(7, 10, 20, 30, 45, 10);
            double x1 = 10 / (1 - Math.Tan(Math.PI / 18));
            double x2 = 10 / Math.Tan(Math.PI / 18);
            Assert.Equal(10, f.GetValue(-1));
            Assert.Equal(15, f.GetValue(5), 9);
            Assert.Equal(Math.Tan(Math.PI / 18) * (x1 + 1) + 20, f.GetValue(x1 + 1), 9);
            Assert.Equal(30, f.GetValue(x2 + 1));
            f.Add(new FormulaEntry("BS", 11, 8, 0, 0, 0, 0, 0));
            f.SetUnit(8);
            Assert.Equal(1, f.EntryId);
            Assert.Equal(0, f.GetValue(5));
        }

        [Fact]
        public void GradeLineLevelsAndSoilHeights()
        {
            Project p = Walls.NewProject("NCMA");
            Walls.AddGradeLine(p);
            GradeLine g = p.Soil.GradeLine;
            Assert.Equal(1, g.GetIdxAtPos(1000, false));
            Assert.Equal(0, g.GetIdxAtPos(1000, true));
            Assert.Equal(3, g.GetIdxAtPos(20000, false));
            Assert.Equal(50, g.GetLowerLevelAtPos(1500, true, false), Mm);
            Assert.Equal(100, g.GetLowerLevelAtPos(6000, true, false), Mm);
            Assert.Equal(1250, g.GetUpperLevel1AtPos(1500, false, true), Mm);
            Assert.Equal(2000, g.GetUpperLevel2AtPos(3000, false, true));
            Assert.True(g.IsBetween(0, 6000, 1) && !g.IsBetween(0, 3000, 1));

            Panel first = Walls.AddPanel(p, 1200, 6000, "G-G-G-");
            Panel second = Walls.AddPanel(p, 1200, 6000, "G-G-G-");
            Assert.Equal(6000, second.PanelOffset);
            Assert.Equal(0, first.LowerSoilHeight.MinValue, Mm);
            Assert.Equal(100, first.LowerSoilHeight.MaxValue, Mm);
            // Soil level at panel off: the lowest upper level stands for the whole panel.
            Assert.Equal(1200, first.UpperSoilHeight1.MaxValue, Mm);
            Assert.Equal(1800, first.UpperSoilHeight2.MinValue, Mm);
            Assert.Equal(2000 + 400.0 / 3, first.UpperSoilHeight2.MaxValue, Mm);
            p.SoilLevelAtPanel = true;
            Assert.Equal(1300, first.UpperSoilHeight1.MaxValue, Mm);

            // Break within 2H: the rise over 2H, 1.2 m wall, rise 2133.33 - 1300 mm.
            first.SoilAngle = 30;
            double rise = (2000 + 400.0 / 3 - 1300) / 1000;
            Assert.Equal(Math.Atan(rise / 2.4) * 180 / Math.PI, double.Parse(first.BrokenSlope), 0.01);
            first.SoilBreak = 5000;
            first.SoilOffset = 3000;
            Assert.Equal(0, double.Parse(first.BrokenSlope), 9);

            p.Soil.GradeLine.Clear();
            Assert.Equal("N/A", first.BrokenSlope);
            Assert.Equal(0, first.UpperSoilHeight1.MaxValue);

            // A single grade point is a level grade.
            g.Add(new SoilGrade(3000, 50, 1200, 2000, 0, 0, 0, 0, 0, 0, 0));
            Assert.Equal(50, g.GetLowerLevelAtPos(1000, true, true), Mm);
            Assert.Equal(2000, g.GetUpperLevel2AtPos(5000, false, false), Mm);
        }
    }
}
