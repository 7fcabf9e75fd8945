/*
 * Checks that a wall project can be written to a case tree by ProjectCaseLoader.GetProjectCase and
 * rebuilt by SetProjectCase. It also checks the case tree's own XML writing and reading, its deep
 * copy, its lifetime and the unit conversions. Each test builds a fresh project through RoundTrip
 * or a fresh tree through Sample, so no test depends on another. The rebuilt project is compared
 * field by field with the one that was built, and the saved tree is checked for the items it
 * should hold. Loading runs on a background thread with a time limit, so an error dialog cannot
 * block the run.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using XMSTools;
using Xunit;
using ZensaLia;

namespace Tests
{
    public class CaseLoaderTests
    {
        /// <summary>
        /// A project with a grade line, a mesh with factors, and a panel of gridded courses with a
        /// pad and a toe slope, sent through GetProjectCase and SetProjectCase.
        /// </summary>
        static (Project before, TUCase saved, Project after) RoundTrip()
        {
            Project p = Walls.NewProject("BS8006");
            Walls.AddGradeLine(p);
            Panel panel = Walls.AddPanel(p, 1200, 6000, "G-G-G-");
            panel.FootRatio = 0.2;
            panel.FootingDepth = 600;
            panel.MinGridLength = 0;
            panel.PadRftPresent = true;
            panel.PadRftLength = 2500;
            panel.SoilAngle = 30;
            panel.ToeOffset = 400;
            panel.ToeSlope = 20;
            TUCase saved = ProjectCaseLoader.GetProjectCase(p);
            // The same tree that is returned for inspection is the one loaded, so a test can check
            // both what was written and what was read back.
            return (p, saved, Load(saved));
        }

        /// <summary>
        /// SetProjectCase reports a failure in a message box, which would hold the test run: it
        /// runs on a background thread and a load that does not end in time fails the test.
        /// </summary>
        static Project Load(TUCase saved)
        {
            Project loaded = null;
            Exception error = null;
            // As a background thread, a load stuck on its dialog does not keep the test process
            // alive after the run.
            var t = new Thread(() =>
            {
                try { loaded = ProjectCaseLoader.SetProjectCase(saved); }
                catch (Exception e) { error = e; }
            }) { IsBackground = true };
            t.Start();
            // Join returns false if the thread is still running after 30 seconds.
            Assert.True(t.Join(TimeSpan.FromSeconds(30)), "SetProjectCase failed (its error box is showing)");
            // An exception thrown on the thread would be lost, so it is caught there and checked
            // here.
            Assert.Null(error);
            Assert.NotNull(loaded);
            return loaded;
        }

        [Fact]
        public void MeshMakerAndGroupIdsAreWrittenAtTheRootAndReadBack()
        {
            var (p, saved, q) = RoundTrip();
            // The mesh maker and group IDs are expected as items at the root of the saved tree,
            // and the loaded project should resolve them to the named objects.
            Assert.Equal(2, saved.GetItem("RftMeshMftID").GetInt());
            Assert.Equal(5, saved.GetItem("RftMeshGroupID").GetInt());
            Assert.Equal("Mft", q.GridMft.Name);
            Assert.Equal("GG", q.GridGroup.Name);
        }

        [Fact]
        public void GradeLineRowsComeBack()
        {
            var (p, saved, q) = RoundTrip();
            // The grade line is expected as the items of the first soil profile case, 11 of them.
            Assert.Equal(11, saved.GetCase("Soil Profile").GetCase("1").ICount);
            Assert.Equal(p.Soil.GradeLine, q.Soil.GradeLine);
        }

        [Fact]
        public void PanelHeightAndDescriptionComeBack()
        {
            var (p, saved, q) = RoundTrip();
            Assert.Equal(1200, q.Panels[0].Height);
            Assert.Equal("Demo wall", q.Description);
            // The description must be written once only, not repeated in the Desc case.
            Assert.Equal(1, saved.GetCase("Desc").Items.Count(i => i.Name == "Description"));
        }

        [Fact]
        public void RevisionDateComesBack()
        {
            var (p, saved, q) = RoundTrip();
            // The loaded project should carry the creation and revision dates held in the saved
            // tree.
            Assert.Equal("2024-01-02", q.CreatedOn);
            Assert.Equal("2024-03-04", q.RevisedOn);
        }

        [Fact]
        public void GridFactorsComeBack()
        {
            var (p, saved, q) = RoundTrip();
            Grid grid = q.GridGroup.GridList.Single();
            // The factors must come back in the order they were written, and also be reachable by
            // name.
            Assert.Equal(new[] { ("Rc", 0.8), ("fd", 0.95) }, grid.Factors.Select(f => (f.Name, f.Value)).ToArray());
            Assert.Equal(0.95, grid.Factors.GetFactor("fd").Value);
        }

        [Fact]
        public void PanelCoursesPadAndDesignFiguresComeBack()
        {
            var (p, saved, q) = RoundTrip();
            Panel a = p.Panels[0], b = q.Panels.Single();
            // Same, not Equal: the loaded panel must point to the loaded project's own unit group
            // instance.
            Assert.Same(q.WallSystem.UnitGroups[0], b.WallingGroup);
            Assert.Equal(a.Units.Select(u => (u.GridPresent, u.GridLength, u.WallUnit.ID, u.Grid.ID)),
                b.Units.Select(u => (u.GridPresent, u.GridLength, u.WallUnit.ID, u.Grid.ID)));
            Assert.Equal((true, 2500.0, 11), (b.PadRftPresent, b.PadRftLength, b.PadMeshID));
            Assert.Same(q.GridGroup.GridList[0], b.PadRftMesh);
            Assert.Equal((a.Length, a.FootingDepth, a.FootRatio, a.GridRatio, a.SoilAngle), (b.Length, b.FootingDepth, b.FootRatio, b.GridRatio, b.SoilAngle));
            // MinGridLength was set to 0 before saving, yet the loaded panel is expected to hold
            // 3000, so this figure does not come back as set.
            Assert.Equal(3000, b.MinGridLength);
            // Compared to 6 decimal places, so small floating-point differences from recomputing
            // the value pass.
            Assert.Equal(a.MinFootingDepth, b.MinFootingDepth, 6);
            Assert.Equal(a.BrokenSlope, b.BrokenSlope);
            Assert.Equal((a.GridCount(), a.GetBaseLength()), (b.GridCount(), b.GetBaseLength()));
            Assert.Equal(a.LowerSoilHeight, b.LowerSoilHeight);
            Assert.Equal(a.UpperSoilHeight2, b.UpperSoilHeight2);
            Assert.Equal(a.Units.Select(u => u.RftHeight), b.Units.Select(u => u.RftHeight));
            // The third course's design figures are recomputed from the loaded data and must match
            // those of the project that was built.
            Assert.Equal(a.Units[2].CalculatedNCMA.WW(), b.Units[2].CalculatedNCMA.WW());
            Assert.Equal(a.Units[2].CalculatedNCMA.Connection(), b.Units[2].CalculatedNCMA.Connection());
            Assert.Equal(a.Units[2].CalculatedNCMA.Shear(), b.Units[2].CalculatedNCMA.Shear());
        }

        static TUCase Sample()
        {
            var c = new TUCase("Root");
            // Quotes, angle brackets, a backslash and an ampersand all have to survive escaping in
            // both XML forms.
            c.AddItem("Title").SetStr("a \"quoted\" <tag> C:\\dir & more");
            c.AddItem("Height").SetMM(1500);
            TUCase child = c.AddCase("Child");
            child.AddItem("Code").SetStr("BS8006");
            // A case name with the same kinds of characters, to check that names are escaped as
            // well as values.
            child.AddCase("Leaf \"1\" & <2>");
            return c;
        }

        static void AssertSampleLoaded(TUCase loaded)
        {
            Assert.Equal("a \"quoted\" <tag> C:\\dir & more", loaded.GetItem("Title").GetStr());
            // XML keeps the text of each value: a number comes back as a string.
            Assert.Equal("1500", loaded.GetItem("Height").GetStr());
            Assert.Equal(new[] { "Child" }, loaded.Cases.Select(x => x.Name));
            Assert.Equal("BS8006", loaded.GetCase("Child").GetItem("Code").GetStr());
            Assert.Equal(new[] { "Leaf \"1\" & <2>" }, loaded.GetCase("Child").Cases.Select(x => x.Name));
        }

        [Fact]
        public void SaveXmlThenLoadXmsXml()
        {
            string file = Path.GetTempFileName();
            try
            {
                Sample().SaveXML(file);
                // The root has two items (Title and Height) and one child case, hence ICt="2" and
                // NCt="1". The declaration is followed by a bare \n.
                Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<N Id=\"Root\" ICt=\"2\" NCt=\"1\">", File.ReadAllText(file));
                var loaded = new TUCase();
                loaded.LoadXMSXML(file);
                AssertSampleLoaded(loaded);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void GetXmlThenSetXml()
        {
            string xml = Sample().GetXML();
            // GetXML writes " as $$20, < as $$21, > as $$22 and \ as $$23, while & becomes the
            // standard &amp;.
            Assert.Contains("Val=\"a $$20quoted$$20 $$21tag$$22 C:$$23dir &amp; more\"", xml);
            var loaded = new TUCase();
            loaded.SetXML(xml);
            AssertSampleLoaded(loaded);
        }

        [Fact]
        public void LoadXmlTurnsElementsIntoCasesAndAttributesIntoItems()
        {
            string file = Path.GetTempFileName();
            try
            {
                // Plain XML, not the N/I form: each element should become a case named by its tag,
                // and each attribute an item, with repeated tags kept as separate cases in order.
                File.WriteAllText(file, "<setup version=\"2\">\n  <design code=\"BS8006\" units=\"mm\" />\n  <design code=\"RTA\"><limit max=\"7000\"/></design>\n</setup>");
                var c = new TUCase("Setup");
                c.LoadXML(file);
                Assert.Equal("2", c.GetItem("version").GetStr());
                Assert.Equal(new[] { "design", "design" }, c.Cases.Select(x => x.Name));
                Assert.Equal("mm", c.Cases[0].GetItem("units").GetStr());
                Assert.Equal("RTA", c.Cases[1].GetItem("code").GetStr());
                Assert.Equal("7000", c.Cases[1].GetCase("limit").GetItem("max").GetStr());
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void LoadXmlReadsTextAndCommentsAndAddsAfterExistingCases()
        {
            string file = Path.GetTempFileName();
            try
            {
                // The text and the comment inside the element must not break loading or turn into
                // items.
                File.WriteAllText(file, "<setup><design code=\"RTA\">wall<!-- note --></design></setup>");
                var c = new TUCase("Setup");
                c.AddCase("Old");
                c.LoadXML(file);
                // LoadXML adds the file's root elements after the cases already present rather
                // than replacing them.
                Assert.Equal(new[] { "Old", "design" }, c.Cases.Select(x => x.Name));
                Assert.Empty(c.Cases[0].Items);
                Assert.Equal("RTA", c.Cases[1].GetItem("code").GetStr());
                var x = new TUCase();
                // A comment node before an item in the N/I form is skipped when reading.
                x.SetXML("<N Id=\"R\"><!-- note --><I Id=\"A\" Val=\"1\"/></N>");
                Assert.Equal("1", x.GetItem("A").GetStr());
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void ASubCaseKeepsItsContentAfterItsRootIsCollected()
        {
            // The root is created and dropped inside the thread, so no local variable in this
            // method keeps it reachable when the collection runs.
            TUCase sub = null;
            var t = new Thread(() =>
            {
                sub = new TUCase("Root").GetCase("Sub");
                sub.AddCase("Leaf");
                sub.AddItem("Code").SetStr("RTA");
            });
            t.Start();
            t.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The sub-case must still hold its case and item after its root may have been
            // collected.
            Assert.Single(sub.Cases);
            Assert.Equal("RTA", sub.GetItem("Code").GetStr());
        }

        [Fact]
        public void AssignCaseCopiesTheWholeTreeAndReplacesTheTarget()
        {
            TUCase source = Sample();
            source.AddItem("Flag").SetBool(true);
            source.AddItem("Count").SetInt(4);
            source.AddItem("Angle").SetDeg(12.5);
            var copy = new TUCase("Old");
            copy.AddCase("Stale");
            copy.AddItem("Stale").SetInt(1);

            // AssignCase returns the target itself, renamed to the source's name, with its old
            // cases and items gone.
            Assert.Same(copy, copy.AssignCase(source));
            Assert.Equal("Root", copy.Name);
            // Only the source's items remain, in the source's order. The stale item is dropped.
            Assert.Equal(new[] { "Title", "Height", "Flag", "Count", "Angle" }, copy.Items.Select(i => i.Name));
            Assert.Equal(1500, copy.GetItem("Height").GetMM());
            // Height was set with SetMM(1500), so reading it in metres gives 1.5.
            Assert.Equal(1.5, copy.GetItem("Height").GetM());
            Assert.True(copy.GetItem("Flag").GetBool());
            Assert.Equal(4, copy.GetItem("Count").GetInt());
            Assert.Equal(12.5, copy.GetItem("Angle").GetDeg());
            Assert.Equal("BS8006", copy.GetCase("Child").GetItem("Code").GetStr());

            // A deep copy: changing the source afterwards leaves the copy as it was.
            source.GetCase("Child").GetItem("Code").SetStr("RTA");
            source.GetCase("Child").AddCase("New");
            Assert.Equal("BS8006", copy.GetCase("Child").GetItem("Code").GetStr());
            Assert.Single(copy.GetCase("Child").Cases);
        }

        [Fact]
        public void UnitConversions()
        {
            Assert.Equal(1000.0, uCDims.Convert(1.0, 0, 0, 4));
            Assert.Equal(0.25, (double)uCDims.Convert(250.0, 0, 4, 0), 12);
            // One metre is 3.280839895 feet, checked to 9 decimal places.
            Assert.Equal(3.280839895, (double)uCDims.Convert(1.0, "Meter", "Foot"), 9);
            Assert.Equal(39.3700787, (double)uCDims.Convert(1.0, "Meter", "Inches"), 9);
            Assert.Equal(0.239005736, (double)uCDims.Convert(1.0, "Joules", "Calories"), 9);
            Assert.Equal(1500.0, (double)uCDims.Convert(1.5, "Meter", "Millimeter"), 9);
            Assert.Equal(25.0, (double)uCDims.Convert(0.25, "Decimal", "Percentage"), 9);
            Assert.Equal("text", uCDims.Convert("text", 16, 0, 3));
            // A text value asked for as a number is expected to give 0.
            Assert.Equal(0, uCDims.Convert("text", 0, 0, 4));
            // Unit lookup by name ignores case: "foot" is found as unit 1.
            Assert.Equal((1, 0), (uCDims.GetUnit("foot"), uCDims.GetUnitDim("Foot")));
            Assert.Equal((0, 17), (uCDims.GetUnit(""), uCDims.GetUnitDim("")));
            // A name that is not known gives -1 for both the unit and its dimension.
            Assert.Equal((-1, -1), (uCDims.GetUnit("Furlong"), uCDims.GetUnitDim("Furlong")));
            Assert.Equal(12, uCDims.GetDim("Angles"));

            // Items convert from the unit they were set in to the unit their getter asks for.
            var item = new TUItem();
            item.SetMM(25.4);
            Assert.Equal(1.0, item.GetIN(), 6);
            Assert.Equal(0.0254, item.GetM(), 12);
            item.SetIN(10);
            Assert.Equal(254, item.GetMM(), 6);
            item.SetM(2);
            Assert.Equal(2000, item.GetMM());
            // Unit 1 is the foot, as GetUnit showed above, so 3 is taken as 3 feet: 3 /
            // 3.280839895 × 1000 ≈ 914.4 mm.
            item.SetItem("Run", 3, 0, 1);
            Assert.Equal("Run", item.Name);
            Assert.Equal(3 / 3.280839895 * 1000, item.GetMM(), 6);
            item.SetRad(Math.PI);
            Assert.Equal(180, item.GetDeg(), 9);
            item.SetDec(2.6);
            // 2.6 read as an integer gives 3, so GetInt rounds rather than truncates.
            Assert.Equal(3, item.GetInt());
        }
    }
}
