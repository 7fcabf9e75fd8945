// Stands in for the VBA extensibility library's code module: the module's text as lines
// (numbered from 1), and the procedure look-ups read from that text.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Microsoft.Vbe.Interop {
    public enum vbext_ProcKind { vbext_pk_Proc }

    public class CodeModule {
        readonly List<string> lines = new List<string>();
        static readonly Regex procHead = new Regex(@"^\s*(?:(?:Public|Private|Friend|Static)\s+)*(?:Sub|Function)\s+(\w+)", RegexOptions.IgnoreCase);
        static readonly Regex procEnd = new Regex(@"^\s*End\s+(?:Sub|Function)\b", RegexOptions.IgnoreCase);

        public int CountOfLines => lines.Count;

        public string get_Lines(int StartLine, int Count) {
            return string.Join("\r\n", lines.GetRange(StartLine - 1, Count));
        }

        public void DeleteLines(int StartLine, int Count = 1) {
            lines.RemoveRange(StartLine - 1, Count);
        }

        /// <summary>Inserts the text's lines before the module's first line.</summary>
        public void AddFromString(string String) {
            if (String == "")
                return;
            string[] added = String.Replace("\r\n", "\n").Split('\n');
            int count = String.EndsWith("\n") ? added.Length - 1 : added.Length;
            lines.InsertRange(0, new ArraySegment<string>(added, 0, count));
        }

        /// <summary>
        /// Each procedure runs from the line after the previous procedure's End line (for the first
        /// one, after the last code line above its heading) to its own End line.
        /// </summary>
        List<(string name, int start, int body, int end)> Procedures() {
            var procs = new List<(string, int, int, int)>();
            int afterPrevious = 1;
            for (int i = 0; i < lines.Count; i++) {
                Match head = procHead.Match(lines[i]);
                if (!head.Success)
                    continue;
                int start = i + 1;
                while (start > afterPrevious && (procs.Count > 0 || IsBlankOrComment(lines[start - 2])))
                    start--;
                int end = i;
                while (end < lines.Count - 1 && !procEnd.IsMatch(lines[end]))
                    end++;
                procs.Add((head.Groups[1].Value, start, i + 1, end + 1));
                afterPrevious = end + 2;
                i = end;
            }
            return procs;
        }

        static bool IsBlankOrComment(string line) {
            string t = line.Trim();
            return t == "" || t.StartsWith("'");
        }

        (string name, int start, int body, int end) Procedure(string ProcName) {
            return Procedures().Find(p => string.Equals(p.name, ProcName, StringComparison.OrdinalIgnoreCase));
        }

        public string get_ProcOfLine(int Line, out vbext_ProcKind ProcKind) {
            ProcKind = vbext_ProcKind.vbext_pk_Proc;
            foreach (var p in Procedures())
                if (Line >= p.start && Line <= p.end)
                    return p.name;
            return "";
        }

        public int get_ProcStartLine(string ProcName, vbext_ProcKind ProcKind) => Procedure(ProcName).start;

        public int get_ProcBodyLine(string ProcName, vbext_ProcKind ProcKind) => Procedure(ProcName).body;

        public int get_ProcCountLines(string ProcName, vbext_ProcKind ProcKind) {
            var p = Procedure(ProcName);
            return p.end - p.start + 1;
        }
    }
}
