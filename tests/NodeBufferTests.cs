/*
 * Tests the NodeBuffer INI reader and writer against files in a temporary directory created for
 * each test instance and removed with its contents in Dispose. Reads look up a section and a key
 * and fall back to a default. The Do* methods read or write their value depending on whether
 * WriteMode or ReadMode was set. Loaded sections and entries are also visible as a tree under
 * Root.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class NodeBufferTests : IDisposable
    {
        /// <summary>
        /// The "N" format prints the GUID as 32 hex digits with no hyphens, giving each instance
        /// its own folder name.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "ini" + Guid.NewGuid().ToString("N"));

        public NodeBufferTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Passing true removes the ini files written by the test together with the folder.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoadIniFileReadsSectionsEntriesAndDefaults()
        {
            // A 1200-character value and 60 entries with long keys make a file of nearly three
            // kilobytes, which checks that long lines and many entries are read whole.
            string longValue = new string('x', 1200);
            // The text includes a comment line, spaces around '=', a blank line and CRLF endings,
            // and the comment line must not become a section.
            StringBuilder text = new StringBuilder("; settings\r\n[General]\r\nName = Demo\r\nCount=12\r\nOn=0\r\n\r\n[Long]\r\nText=" + longValue + "\r\n[Many]\r\n");
            for (int i = 0; i < 60; i++)
                text.Append("Key_with_a_long_name_" + i + "=" + i + "\r\n");
            string path = Path.Combine(dir, "app.ini");
            File.WriteAllText(path, text.ToString());

            NodeBuffer.NodeBuffer ini = new NodeBuffer.NodeBuffer();
            Assert.True(ini.LoadIniFile(path));

            Assert.Equal(new[] { "General", "Long", "Many" }, ini.Root.Children.Select(s => s.Name));
            // A lowercase section and an uppercase key still find Name, so lookups ignore case,
            // and the spaces around '=' are trimmed from "Demo".
            Assert.Equal("Demo", ini.ReadString("general", "NAME", "none"));
            Assert.Equal(12, ini.ReadInteger("General", "Count", 0));
            // On=0 reads as false and overrides the true default.
            Assert.False(ini.ReadBool("General", "On", true));
            Assert.Equal(longValue, ini.ReadString("Long", "Text", ""));
            Assert.Equal(60, ini.Root.Children[2].Children.Count);
            Assert.Equal(59, ini.ReadInteger("Many", "Key_with_a_long_name_59", 0));
            // A missing key and a missing section both return the caller's default.
            Assert.Equal("none", ini.ReadString("General", "Absent", "none"));
            Assert.Equal(5, ini.ReadInteger("Absent", "Count", 5));
            int count = 1;
            // After LoadIniFile, DoInteger reads, so count goes from 1 to the stored 12.
            ini.DoInteger("General", "Count", ref count);
            Assert.Equal(12, count);
        }

        [Fact]
        public void SavedSettingsLoadBack()
        {
            string path = Path.Combine(dir, "saved.ini");
            bool flag = true;
            string name = "Demo";
            int count = 7;
            double ratio = 0.25;
            NodeBuffer.NodeBuffer writer = new NodeBuffer.NodeBuffer();
            // In write mode the Do* calls store the values passed in instead of reading into them.
            writer.WriteMode();
            writer.DoBool("Main", "Flag", ref flag);
            writer.DoString("Main", "Name", ref name);
            writer.DoInteger("Main", "Count", ref count);
            // DoInt takes its value by value, and the reader's assertion shows that it is stored
            // too.
            writer.DoInt("Other", "Size", 3);
            writer.DoDouble("Other", "Ratio", ref ratio);
            // setData with key "name" replaces Name's value. The last assertion shows that the
            // entry keeps its place with the key spelt "name".
            writer.setData("Main", "name", "Renamed");
            Assert.True(writer.SaveIniFile(path));

            NodeBuffer.NodeBuffer reader = new NodeBuffer.NodeBuffer();
            Assert.True(reader.LoadIniFile(path));
            bool flagBack = false;
            string nameBack = "";
            int countBack = 0;
            double ratioBack = 0;
            reader.DoBool("Main", "Flag", ref flagBack);
            reader.DoString("Main", "Name", ref nameBack);
            reader.DoInteger("Main", "Count", ref countBack);
            reader.DoDouble("Other", "Ratio", ref ratioBack);
            Assert.True(flagBack);
            Assert.Equal("Renamed", nameBack);
            Assert.Equal(7, countBack);
            Assert.Equal(3, reader.DoInt("Other", "Size", 0));
            Assert.Equal(0.25, ratioBack);
            // Entries come back in the order they were first written.
            Assert.Equal(new[] { "Flag", "name", "Count" }, reader.Root.Children[0].Children.Select(e => e.Name));
        }

        [Fact]
        public void SaveWithoutATreeKeepsTheFile()
        {
            string path = Path.Combine(dir, "keep.ini");
            File.WriteAllText(path, "[Main]\r\nName=Demo\r\n");
            NodeBuffer.NodeBuffer ini = new NodeBuffer.NodeBuffer();
            Assert.True(ini.LoadIniFile(path));
            // After ReadMode, SaveIniFile may fail or throw. Record.Exception absorbs any
            // exception, and the test only checks that the file text is unchanged.
            ini.ReadMode();
            Record.Exception(() => ini.SaveIniFile(path));
            Assert.Equal("[Main]\r\nName=Demo\r\n", File.ReadAllText(path));
        }
    }
}
