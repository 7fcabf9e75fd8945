using System;
using System.Linq;
using System.Text;
using System.IO;

namespace uXMS
{
    /// <summary>
    /// Abstract Class for managing TDataStore
    /// </summary>
    public abstract class TDataStore
    {
        /// <summary>
        /// Debug mode flag
        /// </summary>
        public static bool DebugMode = false;
        /// <summary>
        /// internal buffer
        /// </summary>
        private static byte[] buffer = new byte[64];
        /// <summary>
        /// Stream of data
        /// </summary>
        public Stream Stream;
        /// <summary>
        /// Stream Start and Length
        /// </summary>
        public TXIndex Index;
        /// <summary>
        /// Filename or Stream Name
        /// </summary>
        public string Name;
        /// <summary>
        /// Filename or Stream Information
        /// </summary>
        public string Description;
        /// <summary>
        /// Filename or Stream Link
        /// </summary>
        public string Link;
        /// <summary>
        /// Store in memory?
        /// </summary>
        public bool Memory;
        /// <summary>
        /// Active Store ?
        /// </summary>
        public bool Active;

        /// <summary>
        /// Initialize Store
        /// </summary>
        public abstract void Initialize(); 
        /// <summary>
        /// Reset Class
        /// </summary>
        public void Reset()
        {
            FreeStream();
        }
        /// <summary>
        /// Close Stream
        /// </summary>
        public void FreeStream()
        {
            if (Active)
            {
                Stream.Close();
            }
            Active = false;
        }
        /// <summary>
        /// Mark Store created
        /// </summary>
        public void SetCreate()
        {
            Active = true;
        }
        /// <summary>
        /// Copy from selected Stream to selected Stream;
        /// </summary>
        public static void CopyStream(Stream input, Stream output, long count)
        {
            byte[] buffer = new byte[4096];
            int read = 0;
            do
            {
                int i = input.Read(buffer, 0, Math.Min(((int)count) - read, buffer.Length));
                read = read + i;
                if (i <= 0)
                {
                    return;
                }
                output.Write(buffer, 0, i);
            } while (read < count);
        }
        /// <summary>
        /// Copy selected Amount of data from stream
        /// </summary>
        public long CopyFrom(Stream Source, long Ct)
        {
            long start = Stream.Position;
            CopyStream(Source, Stream, Ct);
            return Stream.Position - start;
        }
        /// <summary>
        /// Compile the Store
        /// </summary>
        public void Compile()
        {
        }
        /// <summary>
        /// Write Stream Object
        /// </summary>
        public TXIndex Write(Stream AStream, TXIndex AIndex)
        {
            AStream.Position = AIndex.Offset;
            long l = CopyFrom(AStream, AIndex.Length);
            return (new TXIndex() {Length = l, Offset = Stream.Position - l });
        }
        /// <summary>
        /// Write ByteArray
        /// </summary>
        public TXIndex Write(byte[] Buffer, long ALength)
        {
            return new TXIndex();
        }
        /// <summary>
        /// Read Stream from Index
        /// </summary>
        public TXIndex Read(Stream AStream, TXIndex AIndex)
        {
            return new TXIndex();
        }
        /// <summary>
        /// Read Bytearray from Index
        /// </summary>
        public TXIndex Read(byte[] Buffer, TXIndex AIndex)
        {
            return new TXIndex();
        }
        /// <summary>
        /// Read from Stream to specified length
        /// </summary>
        public TXIndex Read(Stream AStream, int Len)
        {
            return new TXIndex();
        }
        /// <summary>
        /// Read from Bytearray to specified length
        /// </summary>
        public TXIndex Read(byte[] Buffer, int Len)
        {
            return new TXIndex();
        }
        /// <summary>
        /// Write Integer to Store
        /// </summary>

        public void WriteInteger(Int32 Data)
        {
            var b = BitConverter.GetBytes(Data);
            Stream.Write(b, 0, 4);
        }
        /// <summary>
        /// Write Double to Store
        /// </summary>
        public void WriteDouble(Double Data)
        {
            var b = BitConverter.GetBytes(Data);
            Stream.Write(b, 0, 8);
        }
        /// <summary>
        /// Write Int64 to Store
        /// </summary>
        public void WriteInt64(long Data)
        {
            var b = BitConverter.GetBytes((ulong)Data);
            Stream.Write(b, 0, 8);
        }
        /// <summary>
        /// Write Boolean to Store
        /// </summary>
        public void WriteBool(Boolean Data)
        {
            var b = BitConverter.GetBytes(Data);
            Stream.Write(b,0,1);
        }
        /// <summary>
        /// Write String to Store
        /// </summary>
        public void WriteString(String Data)
        {
            WriteInt64(Data.Length);
            if (Data != "")
            {
                var b = Encoding.Unicode.GetBytes(Data);
                Stream.Write(b, 0, (Data.Length) * 2);
            }
        }
        /// <summary>
        /// Write Index to Data Store
        /// </summary>
        public void WriteIndex(TXIndex Data)
        {
            WriteInt64(Data.Offset);
            WriteInt64(Data.Length);
        }
        /// <summary>
        /// Read Integer from Stream and return Value
        /// </summary>
        public Int32 ReadInteger()
        {
            Stream.Read(buffer, 0, 4);
            return BitConverter.ToInt32(buffer, 0);
        }
        /// <summary>
        /// Read Index from Stream and return Value
        /// </summary>
        public TXIndex ReadIndex()
        {
            TXIndex Data = new TXIndex();
            Stream.Read(buffer, 0, 8);
            Data.Offset = BitConverter.ToInt64(buffer, 0);
            Stream.Read(buffer, 0, 8);
            Data.Length = BitConverter.ToInt64(buffer, 0);
            return Data;
        }
        /// <summary>
        /// Read Double from Stream and return Value
        /// </summary>
        public Double ReadDouble()
        {
            Stream.Read(buffer, 0, 8);
            return BitConverter.ToDouble(buffer, 0);
        }
        /// <summary>
        /// Read Int64 from Stream and return Value
        /// </summary>
        public long ReadInt64()
        {
            Stream.Read(buffer, 0, 8);
            return BitConverter.ToInt64(buffer, 0);
        }
        /// <summary>
        /// Read Boolean from Stream and return Value
        /// </summary>
        public Boolean ReadBool()
        {
            Stream.Read(buffer, 0, 1);
            return BitConverter.ToBoolean(buffer, 0);
        }
        /// <summary>
        /// Read String from Stream and return Value
        /// </summary>
        public String ReadString()
        {
            Stream.Read(buffer,0, 8);
            Int64 Len = BitConverter.ToInt64(buffer, 0);
            if (Len > 0)
            {
                if (Len > (Stream.Length - Stream.Position) / 2)
                {
                    throw new InvalidDataException("String length exceeds the remaining data in the store.");
                }
                buffer = new byte[Len*2];
                Stream.Read(buffer, 0, (int)Len * 2);
                var result = Encoding.Unicode.GetString(buffer);
                buffer = new byte[64];
                return result;
            }
            return "";
        }
        public TDataStore()
        {
            Initialize();
        }
    }
}
