/*
 * Tests for the uXMS container TXms, which stores typed values and embedded files as items in a
 * tree of named nodes. Each test instance gets its own temporary directory, which holds both the
 * source files and the outputs (containers, XML, INI, extracted files) and is deleted afterwards.
 * The tests check round trips through Save/Load/Edit, ranged stream storage, value conversions,
 * file embedding and extraction, and the XML and INI export formats.
 */
using System;
using System.IO;
using System.Text;
using uXMS;
using Xunit;

namespace Tests
{
    public class XmsTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder per instance; xUnit builds a new instance for every test, so tests
        /// never share files.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "xms" + Guid.NewGuid().ToString("N"));

        public XmsTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive delete removes everything a test wrote, including saved containers and
            // extracted files.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Returns the full path so it can be passed straight to SetFile.
        /// </summary>
        string WriteFile(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// GetStream must report success before the bytes are decoded; UTF-8 matches the default
        /// encoding of File.WriteAllText used by WriteFile.
        /// </summary>
        static string ReadStream(TXItem item)
        {
            MemoryStream ms = new MemoryStream();
            Assert.True(item.GetStream(ms));
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        [Fact]
        public void ContainerRoundTripsItemsAndFilesThroughSaveLoadAndEdit()
        {
            string box = Path.Combine(dir, "box.xms");
            TXms xms = new TXms();
            // The working path lies inside the test directory, so anything created there is
            // removed by Dispose.
            xms.Prepare(Path.Combine(dir, "t1"));
            TXNode node = xms.Root.NewNode("Values");
            node.NewItem("I").SetInteger(-42);
            node.NewItem("L").Set64(1L << 40);
            node.NewItem("S").SetString("text");
            node.NewItem("D").SetDouble(2.5);
            node.NewItem("B").SetBool(true);
            TXNode files = xms.Root.NewNode("Files");
            files.NewItem("a").SetFile(WriteFile("a.txt", "first file"));
            // A 5000-character file, much larger than the first, checks that a longer stream
            // survives two saves intact.
            files.NewItem("b").SetFile(WriteFile("b.txt", new string('b', 5000)));
            // Recorded before saving and compared with the loaded container's memory length, so
            // Load must rebuild the same in-memory stream size.
            long memory = xms.Memory.Stream.Length;
            xms.Save(box);

            TXms loaded = new TXms();
            loaded.Load(box);
            Assert.Equal(memory, loaded.Memory.Stream.Length);
            TXNode values = loaded.Root.GetNode("Values");
            Assert.Equal(-42, values.GetItem("I").GetInteger());
            Assert.Equal(1L << 40, values.GetItem("L").GetInt64());
            Assert.Equal("text", values.GetItem("S").GetString());
            Assert.Equal(2.5, values.GetItem("D").GetDouble());
            Assert.True(values.GetItem("B").GetBool());
            Assert.Equal(2, loaded.StreamCount());
            Assert.Equal("first file", ReadStream(loaded.Root.GetNode("Files").GetItem("a")));

            // After Edit, one value changes and a third file is added; the second load must show
            // the change, the untouched items and files, and three streams.
            loaded.Edit(Path.Combine(dir, "t2"));
            values.GetItem("S").SetString("changed");
            loaded.Root.GetNode("Files").NewItem("c").SetFile(WriteFile("c.txt", "third"));
            loaded.Save(box);

            TXms again = new TXms();
            again.Load(box);
            TXNode againFiles = again.Root.GetNode("Files");
            Assert.Equal("changed", again.Root.GetNode("Values").GetItem("S").GetString());
            Assert.Equal(-42, again.Root.GetNode("Values").GetItem("I").GetInteger());
            Assert.Equal("first file", ReadStream(againFiles.GetItem("a")));
            Assert.Equal(new string('b', 5000), ReadStream(againFiles.GetItem("b")));
            Assert.Equal("third", ReadStream(againFiles.GetItem("c")));
            Assert.Equal(3, again.StreamCount());
            again.Close();
        }

        [Fact]
        public void SaveAndLoadReportAnUnwritableOrMissingFile()
        {
            string missing = Path.Combine(dir, "missing", "box.xms");
            TXms xms = new TXms();
            // The in-memory setup needs no working path; both Save and Load are expected to let
            // DirectoryNotFoundException through for a missing folder.
            xms.PrepareMemory();
            xms.Root.NewItem("S").SetString("text");
            Assert.Throws<DirectoryNotFoundException>(() => xms.Save(missing));
            Assert.Throws<DirectoryNotFoundException>(() => new TXms().Load(missing));
        }

        [Fact]
        public void SetStreamStoresTheGivenRangeWhereverTheSourceStands()
        {
            TXms xms = new TXms();
            xms.PrepareMemory();
            MemoryStream source = new MemoryStream();
            source.Write(Encoding.UTF8.GetBytes("hello"), 0, 5);
            TXItem whole = xms.Root.NewItem("whole");
            // After Write the source stands at its end (position 5), so SetStream must read by the
            // given offset and count, not from the current position.
            whole.SetStream(source, 0, source.Length);
            TXItem part = xms.Root.NewItem("part");
            // Offset 1, count 3 of "hello" gives "ell".
            part.SetStream(source, 1, 3);

            Assert.Equal("hello", ReadStream(whole));
            Assert.Equal("ell", ReadStream(part));
        }

        [Fact]
        public void GetDoubleAndGetInt64KeepFractionsAndWideValues()
        {
            TXms xms = new TXms();
            xms.PrepareMemory();
            TXItem text = xms.Root.NewItem("S");
            // Uses the current culture's decimal separator, the same one GetDouble is expected to
            // parse with.
            text.SetString(2.5.ToString());
            Assert.Equal(2.5, text.GetDouble());
            // 5000000000 is above the int range, so GetInt64 must not go through a 32-bit value.
            text.SetString("5000000000");
            Assert.Equal(5000000000L, text.GetInt64());
            TXItem wide = xms.Root.NewItem("L");
            wide.Set64(5000000000L);
            Assert.Equal(5000000000.0, wide.GetDouble());
        }

        [Fact]
        public void SetFileEmbedsAStreamThatGetStreamAndExtractReadBack()
        {
            TXms xms = new TXms();
            xms.PrepareMemory();
            // A file stored first means the id returned below belongs to a second stream.
            xms.Root.NewItem("first").SetFile(WriteFile("first.txt", "first"));
            string file = WriteFile("data.txt", "embedded");
            TXItem item = xms.Root.NewItem("f");
            int id = item.SetFile(file);

            Assert.Equal(XType.XStream, item.DType);
            Assert.Equal("embedded", ReadStream(item));
            Assert.Equal("data.txt", item.GetStreamItem().Name);
            // The expected folder is the test directory itself, with no trailing separator or file
            // name.
            Assert.Equal(dir, item.GetStreamItem().Path);
            string output = Path.Combine(dir, "out.txt");
            xms.StreamLib.ExtractFileByID(output, id);
            Assert.Equal("embedded", File.ReadAllText(output));

            // Preparing again is expected to drop every stream and every root item.
            xms.PrepareMemory();
            Assert.Equal(0, xms.StreamCount());
            Assert.Equal(0, xms.Root.ItemCount());
        }

        [Fact]
        public void LoadXMLReadsBackWhatSaveXMLWroteAsStrings()
        {
            TXms xms = new TXms();
            xms.PrepareMemory();
            TXNode outer = xms.Root.NewNode("Outer");
            outer.NewItem("N").SetInteger(7);
            outer.NewItem("D").SetDouble(1.5);
            outer.NewNode("Inner").NewItem("S").SetString("deep");
            outer.NewNode("Empty");
            // Names with & and < and a value with both quote kinds check that SaveXML escapes what
            // LoadXML then restores.
            outer.NewNode("a&b").NewItem("<q>").SetString("say \"x\" & 'y'");
            string xml = Path.Combine(dir, "tree.xml");
            xms.SaveXML(xml);

            // The expected single root node shows the load replaces the tree rather than appending
            // to it.
            xms.LoadXML(xml);

            Assert.Single(xms.Root.Nodes);
            TXNode back = xms.Root.Nodes[0];
            Assert.Equal("Outer", back.Name);
            Assert.Equal(2, back.ItemCount());
            // Values come back as strings: the integer as "7", the double in current-culture text.
            Assert.Equal(XType.XString, back.GetItem("N").DType);
            Assert.Equal("7", back.GetItem("N").GetString());
            Assert.Equal(1.5.ToString(), back.GetItem("D").GetString());
            // Child order is kept, and an empty node survives the round trip.
            Assert.Equal(new[] { "Inner", "Empty", "a&b" }, back.Nodes.ConvertAll(n => n.Name));
            Assert.Equal("deep", back.GetNode("Inner").GetItem("S").GetString());
            Assert.Equal("say \"x\" & 'y'", back.GetNode("a&b").GetItem("<q>").GetString());
        }

        [Fact]
        public void LoadIniReadsBackWhatSaveIniWrote()
        {
            TXms xms = new TXms();
            xms.PrepareMemory();
            TXNode a = xms.Root.NewNode("A");
            a.NewItem("Count").SetInteger(3);
            a.NewItem("On").SetBool(false);
            xms.Root.NewNode("B").NewItem("Name").SetString("bee");
            string ini = Path.Combine(dir, "tree.ini");

            Assert.True(xms.Root.SaveIni(ini));
            // A missing folder yields false rather than an exception.
            Assert.False(xms.Root.SaveIni(Path.Combine(dir, "missing", "tree.ini")));

            TXms other = new TXms();
            other.PrepareMemory();
            other.Root.LoadIni(ini);
            Assert.Equal(new[] { "A", "B" }, other.Root.Nodes.ConvertAll(n => n.Name));
            Assert.Equal("3", other.Root.GetNode("A").GetItem("Count").GetString());
            // A false bool comes back as the text "False".
            Assert.Equal("False", other.Root.GetNode("A").GetItem("On").GetString());
            Assert.Equal("bee", other.Root.GetNode("B").GetItem("Name").GetString());
        }
    }
}
