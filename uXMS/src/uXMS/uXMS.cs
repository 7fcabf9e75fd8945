/*
 * Plain value types: an offset and length pair, a coded text token, and value kinds.
 */
using System;

namespace uXMS {
    public struct TXIndex
    {
        public Int64 Offset;
        public Int64 Length;
    }

    public struct TXToken
    {
        public int Code;
        public string Data;
    }

    public enum XType { XNode, X64, XInteger, XString, XDouble, XBoolean, XStream };
}
