/*
 * Reads a Windows INI file through the ANSI GetPrivateProfileString call of kernel32, listing its
 * section names, the entry names in one section, and single entry values. The file path is held in
 * a public field and passed on every call. Each reader retries with a doubled buffer until the
 * returned length shows the text fit. bNode, below, is a plain name and value holder with a list
 * of child nodes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace NodeBuffer
{
    public class IniFileName
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string Section, string Key, string Value, StringBuilder Result, int Size, string FileName);

        /// <summary>
        /// Passing 0 as Key sends a null key, which makes Windows fill Result with every key name
        /// of the section, each ending in a null, followed by one more null.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            string Section,
            Int32 Key,
            string Value,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Result,
            int Size,
            string FileName);

        /// <summary>
        /// Passing 0 as Section sends a null section, which lists every section name in the same
        /// null-separated form.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            Int32 Section,
            string Key,
            string Value,
            [MarshalAs(UnmanagedType.LPArray)] byte[] Result,
            int Size,
            string FileName);

        /// <summary>
        /// Handed to Windows unchanged on each call; a bare file name, with no directory, is looked
        /// up by that API in the Windows directory.
        /// </summary>
        public string path;

        public IniFileName(String INIPath)
        {
            path = INIPath;
        }

        public string[] GetSectionNames()
        {
            // When the list does not fit, Windows returns maxsize - 2, so any smaller result means
            // the list is complete; buffers of 500, 1000, 2000 and so on bytes are tried.
            for (int maxsize = 500; true; maxsize *= 2)
            {
                byte[] bytes = new byte[maxsize];
                int size = GetPrivateProfileString(0, "", "", bytes, maxsize, this.path);
                if (size < maxsize - 2)
                {
                    // The returned length counts the names and their nulls but not the closing
                    // null; dropping one more byte removes the null after the last name, so
                    // "a\0b\0" becomes "a\0b" and splits into two names. With no sections size is
                    // 0 and the result is an array holding one empty string.
                    return Encoding.Default.GetString(bytes, 0, size - (size > 0 ? 1 : 0)).Split(new char[] { '\0' });
                }
            }
        }

        public string[] GetEntryNames(string section)
        {
            for (int maxsize = 500; true; maxsize *= 2)
            {
                byte[] bytes = new byte[maxsize];
                int size = GetPrivateProfileString(section, 0, "", bytes, maxsize, this.path);

                if (size < maxsize - 2)
                {
                    return Encoding.Default.GetString(bytes, 0, size - (size > 0 ? 1 : 0)).Split(new char[] { '\0' });
                }
            }
        }

        public object GetEntryValue(string section, string entry)
        {
            // For a single value a truncated result is maxsize - 1, so the loop stops once the
            // value is shorter than that; a missing entry returns the empty default given in the
            // call.
            for (int maxsize = 250; true; maxsize *= 2)
            {
                StringBuilder sb = new StringBuilder(maxsize);
                int size = GetPrivateProfileString(section, entry, "", sb, maxsize, this.path);
                if (size < maxsize - 1)
                {
                    return sb.ToString();
                }
            }
        }
    }

    /// <summary>
    /// This is a node class for creating near real time generic gatherers of data.
    /// Override for discriptions and of course for value request.
    /// </summary>
    public class bNode
    {
        protected String _name;
        protected String _value;
        /// <summary>
        /// Created with the node, so Children is never null and callers add to this same list.
        /// </summary>
        protected List<bNode> _children = new List<bNode>();

        public String Name { get { return _name; } 
                                set { _name = value; } }
        public String Value { get { return _value; } 
                                set { _value = value; } }


        public List<bNode> Children { get { return _children; } }
    }
}
