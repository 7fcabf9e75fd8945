/*
 * Stores a tree of named nodes and typed value items. Each item keeps its value in a memory store
 * owned by the host and remembers only the value's type and its byte offset there. Setters append
 * the new value at the end of that store. Getters seek to the offset and read it, or convert from
 * another stored type by calling each other. Binary blobs sit in a stream library whose entries
 * point into either the host's data file or its temp file. CompileStreams, WriteBackStreams and
 * WriteHeader move those entries between the two files and record where they are, and LoadStreams
 * reads that table back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace uXMS
{
    /// <summary>
    /// XObject Class
    /// </summary>
    public class TXObject
    {
        /// <summary>
        /// Name of XObject
        /// </summary>
        public String Name;
        /// <summary>
        /// Offset of Index
        /// </summary>
        public long Offset;
        /// <summary>
        /// Parent Link
        /// </summary>
        public TXObject Parent;
        /// <summary>
        /// Host Link
        /// </summary>
        public TXms Host;
        /// <summary>
        /// Type Info
        /// </summary>
        public XType DType;
        /// <summary>
        /// Write Info to Stream
        /// </summary>
        public long WriteInfo(TDataStore Stream)
        {
            // Fields are written in exactly the order ReadInfo reads them (name, integer type
            // code, offset), so both methods must change together.
            Stream.WriteString(Name);
            Stream.WriteInteger(Convert.ToInt32(DType));
            Stream.WriteInt64(Offset);
            // Only nodes carry children, and the cast relies on XNode being set only on TXNode
            // instances. For a node with 2 child nodes and 1 item, the layout is the count 2, both
            // child records with their own subtrees, the count 1, then the item record.
            if (DType == XType.XNode)
            {
                Stream.WriteInteger(((TXNode)this).NodeCount());
                foreach (TXNode n in ((TXNode)this).Nodes)
                {
                    n.WriteInfo(Stream);
                }
                Stream.WriteInteger(((TXNode)this).ItemCount());
                foreach (TXItem i in ((TXNode)this).Items)
                {
                    i.WriteInfo(Stream);
                }
            }
            // The result is always 0 and says nothing about the stream position, unlike ReadInfo.
            return 0;
        }
        /// <summary>
        /// Read Info from Stream
        /// </summary>
        public long ReadInfo(TDataStore Stream)
        {
            Name = Stream.ReadString();
            // The stored integer is cast straight back to XType, so the numeric values of that
            // enum must stay stable for saved data to load.
            DType = (XType)Stream.ReadInteger();
            Offset = Stream.ReadInt64();
            if (DType == XType.XNode)
            {
                // Children are appended to the lists the node already holds rather than replacing
                // them, so reading into a non-empty node keeps its old children as well.
                var ct = Stream.ReadInteger();
                int count = 0;
                while (count < ct)
                {
                    ((TXNode)this).Nodes.Add(new TXNode(Host, this));
                    ((TXNode)this).Nodes.Last().ReadInfo(Stream);
                    count = count + 1;
                }
                ct = Stream.ReadInteger();
                count = 0;
                while (count < ct)
                {
                    ((TXNode)this).Items.Add(new TXItem(Host, this));
                    ((TXNode)this).Items.Last().ReadInfo(Stream);
                    count = count + 1;
                }
            }
            // For a node this is the position after the whole subtree, because the recursive reads
            // above have consumed every descendant record.
            return Stream.Stream.Position;
        }
             
    }


    /// <summary>
    /// One blob entry. The ID is how items refer to it, while its position in the library list is
    /// what ReadStream takes.
    /// </summary>
    public class TXStream
    {
        public Int32 ID;
        public String Name;
        public String Filename;
        public String Path;
        /// <summary>
        /// True when Index.Offset is a position in the host's temp file, false when it is a
        /// position in the data file.
        /// </summary>
        public bool Temp;
        /// <summary>
        /// Holds the Offset and Length of the blob's bytes within whichever file Temp selects.
        /// </summary>
        public TXIndex Index;
    }

    public class TStreamLib
    {
        public TXms Host;
        /// <summary>
        /// List positions are the indexes taken by ReadStream and ExtractFile; IDs are separate and
        /// can be mapped to positions through the host.
        /// </summary>
        public List<TXStream> Streams = new List<TXStream>();
        public Int32 Count()
        {
            return 0;
        }
        public Int32 HighId()
        {
            return 0;
        }
        public void Clear()
        {

        }
        public Int32 AddStream(string AName, string AFilename, string APath,Stream AStream, Int64 AOffset, Int64 ALen)
        {
            return 0;
        }
        public Int32 AddFile(string AName, string AFilename)
        {
            return 0;
        }
        /// <summary>
        /// Deletes any existing output file first, so the result holds only this blob's bytes. The
        /// finally block closes the file even if the copy throws.
        /// </summary>
        public void ExtractFile(string AOutFile,Int32 AIndex)
        {
            if (File.Exists(AOutFile))
            {
                File.Delete(AOutFile);
            }
            FileStream fout = new FileStream(AOutFile, FileMode.Create);
            try
            {
                ReadStream(AIndex, fout);
            }
            finally
            {
                fout.Close();
            }
        }
        public void ExtractFileByID(string AOutFile, Int32 FID)
        {
            if (File.Exists(AOutFile))
            {
                File.Delete(AOutFile);
            }
            FileStream fout = new FileStream(AOutFile, FileMode.Create);
            try
            {
                // The ID is first turned into a list position by the host, then handled like
                // ExtractFile.
                ReadStream(Host.GetStreamIndexById(FID), fout);
            }
            finally
            {
                fout.Close();
            }
        }
        public void ReadStream(Int32 Index, Stream AStream)
        {
            TDataStore Stream;
            // The Temp flag decides which file the stored offset refers to. Reading the wrong one
            // would return unrelated bytes.
            if (Streams[Index].Temp)
            {
                Stream = Host.TempFile;
            }
            else
            {
                Stream = Host.Datafile;
            }
            // Seeks to the blob start and copies exactly Index.Length bytes into AStream from its
            // current position.
            Stream.Stream.Position = Streams[Index].Index.Offset;
            TDataStore.CopyStream(Stream.Stream, AStream, Streams[Index].Index.Length);
        }
        /// <summary>
        /// Moves every entry still in the data file to the end of the temp file. Afterwards all
        /// entries live in the temp file, which WriteBackStreams relies on.
        /// </summary>
        public void CompileStreams()
        {
            Int32 I;
            TXms Main = Host;
            //Copy new streams to end of stream

            Main.TempFile.Stream.Position = Main.TempFile.Stream.Length;
            // Entries already in the temp file are skipped, so running this twice copies nothing
            // more.
            for (I = 0; I < Streams.Count(); I++)
            {
                if (!Streams[I].Temp)
                {
                    Main.Datafile.Stream.Position = Streams[I].Index.Offset;
                    Main.TempFile.CopyFrom(Main.Datafile.Stream, Streams[I].Index.Length);
                    // After the copy the temp position sits just past the blob, so subtracting the
                    // length gives its start. For example, with a temp file of 1000 bytes and a
                    // 200-byte blob, the position is 1200 and the new offset is 1000.
                    Streams[I].Index.Offset = Main.TempFile.Stream.Position - Streams[I].Index.Length;
                    Streams[I].Temp = true;
                }
            }
            // Leaves the temp file positioned at its end, ready for further appends.
            Main.TempFile.Stream.Position = Main.TempFile.Stream.Length;
        }
        public void WriteHeader(TFileStore AStream)
        {
            Int32 I;
            // The start position is remembered so the header's byte length can be written at the
            // end.
            Int64 Pos = AStream.Stream.Position;
            AStream.WriteInteger(Streams.Count());
            for (I = 0; I < Streams.Count(); I++)
            {
                AStream.WriteInteger(Streams[I].ID);
                AStream.WriteString(Streams[I].Name);
                AStream.WriteString(Streams[I].Filename);
                AStream.WriteString(Streams[I].Path);
                // Every entry is marked as data-file resident as its record is written, matching
                // how LoadStreams restores the flag.
                Streams[I].Temp = false;
                AStream.WriteIndex(Streams[I].Index);
            }
            // The trailing Int64 is the header length, not counting these 8 bytes. LoadStreams
            // finds it in the last 8 bytes of the region.
            AStream.WriteInt64(AStream.Stream.Position - Pos);
        }

        /// <summary>
        /// Appends every entry to the end of the data file and points it there. Each Offset is read
        /// as a temp-file position, so all entries must already be in the temp file, as
        /// CompileStreams leaves them.
        /// </summary>
        public void WriteBackStreams()
        {
            Int32 I;
            TXms Main = this.Host;
            Main.Datafile.Stream.Position = Main.Datafile.Stream.Length;
            for (I = 0; I < Streams.Count(); I++)
            {
                // Seeks the temp file to the blob start, then copies Length bytes onto the data
                // file's end.
                Main.TempFile.Stream.Position = Streams[I].Index.Offset;
                Main.Datafile.CopyFrom(Main.TempFile.Stream, Streams[I].Index.Length);
                // The new offset is derived as in CompileStreams: the position after the copy
                // minus the blob length.
                Streams[I].Index.Offset = Main.Datafile.Stream.Position - Streams[I].Index.Length;
                Streams[I].Temp = false;
            }
        }
        /// <summary>
        /// Positions are set on AStream but values are read through Host.Datafile, so AStream must
        /// be the stream underneath that data file.
        /// </summary>
        public void LoadStreams(Stream AStream,TXIndex Index)
        {
            TFileStore Main = this.Host.Datafile;
            // For a region at offset 5000 with length 300, the header length is read from 5292. If
            // it is 120, the table starts at 5000 + 300 - 120 - 8 = 5172 on the next line.
            AStream.Position = (Index.Offset + Index.Length) - 8;
            var HeaderLength = Main.ReadInt64();
            AStream.Position = Index.Offset + Index.Length - HeaderLength - 8;
            var Ct = Main.ReadInteger();
            // The old list is discarded, so entries added before loading are lost.
            Streams = new List<TXStream>();
            for (int A=0; A < Ct; A++)
            {
                TXStream aStream = new TXStream();
                aStream.ID = Main.ReadInteger();
                aStream.Name = Main.ReadString();
                aStream.Filename = Main.ReadString();
                aStream.Path = Main.ReadString();
                // Loaded entries start in the data file, which matches what WriteHeader recorded.
                aStream.Temp = false;
                aStream.Index = Main.ReadIndex();
                Streams.Add(aStream);
            }

        }
        public void DeleteStreamByID(Int32 ID,bool Compile)
        {

        }
        public void DeleteStream(Int32 Index, bool Compile)
        {

        }
        public TXStream GetStreamById(Int32 StreamID)
        {
            return null;
        }

        public Int32 GetStreamIndexById(Int32 StreamID)
        {
            return 0;
        }
    }

    /// <summary>
    /// Base Class of XObject
    /// </summary>
    public abstract class TXOb
    {
        protected TXOb()
        {
        }
    }
    /// <summary>
    /// Storage array of XObject's
    /// </summary>
    public class TXObArray : List<TXOb>
    {
        public TXObArray()
        {

        }
    }
    /// <summary>
    /// XObject item
    /// </summary>
    public class TXItem : TXObject
    {
        public TXItem(TXms AHost, TXObject AParent)
        {
            Host = AHost;
            Parent = AParent;
        }
        public void SetListItem(TXOb AOb, TXObArray AList)
        {
            
        }
        /// <summary>
        /// Adds the bytes as a new library entry, then stores that entry's ID as an integer in the
        /// memory store. The item itself keeps only the ID.
        /// </summary>
        public Int32 SetStream(Stream AStream, Int64 Offset, Int64 Length)
        {
            Int32 Result = -1;
            try
            {
                this.Host.AddStream("", "", "", AStream, Offset, Length);
                // This relies on AddStream appending the new entry at the end of the list.
                this.SetInteger(this.Host.StreamLib.Streams[this.Host.StreamLib.Streams.Count() - 1].ID);
                Result = this.Host.StreamLib.Streams[this.Host.StreamLib.Streams.Count() - 1].ID;
                // Must come after SetInteger, which sets the type to XInteger; in the other order
                // the item would read as a plain integer.
                this.DType = XType.XStream;
                
            }
            catch (Exception e)
            {
                
            }
            // The result stays -1 when any step throws, because the exception is caught and
            // dropped.
            return Result;
        }
        /// <summary>
        /// Stores the whole file as a new stream entry, then fills in its naming fields.
        /// </summary>
        public Int32 SetFile(String Filename)
        {
            Int32 Result;
            Stream SourceFile = null;
            try
            {
                SourceFile = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                Result = this.SetStream(SourceFile, 0, SourceFile.Length);
                // For "/data/a.txt" the name and filename both become "a.txt" and the path becomes
                // "/data".
                this.Host.StreamLib.Streams[this.Host.StreamLib.Streams.Count() - 1].Name = Path.GetFileName(Filename);
                this.Host.StreamLib.Streams[this.Host.StreamLib.Streams.Count() - 1].Filename = this.Host.StreamLib.Streams[this.Host.StreamLib.Streams.Count() - 1].Name;
                this.Host.StreamLib.Streams[this.Host.StreamLib.Streams.Count() - 1].Path = Path.GetDirectoryName(Filename);
            }
            finally
            {
                if (SourceFile != null)
                {
                    // The source file is closed whether or not storing it succeeded.
                    SourceFile.Close();
                }
            }
            return Result;
        }
        /// <summary>
        /// Points this item at an existing library entry by ID without copying any bytes, so
        /// several items can share one blob.
        /// </summary>
        public void AssignStream(Int32 StreamID)
        {
            try
            {
                this.SetInteger(StreamID);
                this.DType = XType.XStream;
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Appends the value at the end of the memory store and records where it starts. A previous
        /// value is never overwritten, so each set call grows the store.
        /// </summary>
        public void SetInteger(Int32 Data)
        {
            try {
                this.DType = XType.XInteger;
                this.Host.Memory.Stream.Position = Host.Memory.Stream.Length;
                this.Offset = this.Host.Memory.Stream.Position;
                this.Host.Memory.WriteInteger(Data);
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Follows the same append pattern as SetInteger, with the string encoded by the store's
        /// WriteString.
        /// </summary>
        public void SetString(String Data)
        {
            
            try {
                this.DType = XType.XString;
                this.Host.Memory.Stream.Position = Host.Memory.Stream.Length;
                this.Offset = this.Host.Memory.Stream.Position;
                this.Host.Memory.WriteString(Data);
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Follows the same append pattern, storing a double.
        /// </summary>
        public void SetDouble(double Data)
        {
            try {
                this.DType = XType.XDouble;
                this.Host.Memory.Stream.Position = Host.Memory.Stream.Length;
                this.Offset = this.Host.Memory.Stream.Position;
                this.Host.Memory.WriteDouble(Data);
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Follows the same append pattern, storing a boolean.
        /// </summary>
        public void SetBool(Boolean Data)
        {
            
            try {
                this.DType = XType.XBoolean;
                this.Host.Memory.Stream.Position = Host.Memory.Stream.Length;
                this.Offset = this.Host.Memory.Stream.Position;
                this.Host.Memory.WriteBool(Data);
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Follows the same append pattern, storing a 64-bit integer.
        /// </summary>
        public void Set64(long Data)
        {
            try {
                this.DType = XType.X64;
                this.Host.Memory.Stream.Position = Host.Memory.Stream.Length;
                this.Offset = this.Host.Memory.Stream.Position;
                this.Host.Memory.WriteInt64(Data);
            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Only XBoolean is read directly; other types convert through their own getter. Stream
        /// items and any read failure give false.
        /// </summary>
        public Boolean GetBool()
        {
            Boolean Result = false;
            try
            {
                switch (this.DType)
                {
                    case XType.XNode:
                        Result = false;
                        break;
                    case XType.X64:
                        Result = GetInt64() != 0;
                        break;
                    case XType.XInteger:
                        Result = GetInteger() != 0;
                        break;
                    case XType.XString:
                        // A string counts as true unless it is exactly "0", so "false" and "" both
                        // give true.
                        Result = GetString() != "0";
                        break;
                    case XType.XDouble:
                        Result = GetDouble() != 0;
                        break;
                    case XType.XBoolean:
                        this.Host.Memory.Stream.Position = Offset;
                        Result = this.Host.Memory.ReadBool();
                        break;
                }
            }
            catch (Exception e)
            {
                
            }
            return Result;
        }
        /// <summary>
        /// Only XInteger is read directly from the store; other types convert. Any conversion
        /// failure is caught and gives 0.
        /// </summary>
        public Int32 GetInteger()
        {
            Int32 Result = 0;
            try
            {
                switch (this.DType)
                {
                    case XType.XNode:
                        Result = 0;
                        break;
                    case XType.X64:
                        // In an unchecked context the narrowing keeps only the low 32 bits, so
                        // 4294967297 becomes 1.
                        Result = (Int32) this.GetInt64();
                        break;
                    case XType.XInteger:
                        this.Host.Memory.Stream.Position = this.Offset;
                        Result = this.Host.Memory.ReadInteger();
                        break;
                    case XType.XString:
                        // A non-numeric string such as "12a" makes Convert throw, and the catch
                        // turns that into 0.
                        Result = Convert.ToInt32(this.GetString());
                        break;
                    case XType.XDouble:
                        // Math.Round uses banker's rounding by default, so 2.5 gives 2 and 3.5
                        // gives 4.
                        Result = (int)Math.Round(this.GetDouble());
                        break;
                    case XType.XBoolean:
                        Result = Convert.ToInt32(this.GetBool());
                        break;
                    // A stream item returns 0 here even though an ID is stored; GetStreamID reads
                    // that ID.
                    case XType.XStream:
                        break;
                }
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        /// <summary>
        /// This is the 64-bit counterpart of GetInteger. Only X64 is read directly, and failures
        /// give 0.
        /// </summary>
        public long GetInt64()
        {
            long Result = 0;
            try
            {
                switch (this.DType)
                {
                    case XType.XNode:
                        Result = 0;
                        break;
                    case XType.X64:
                        
                        this.Host.Memory.Stream.Position = Offset;
                        Result = this.Host.Memory.ReadInt64();
                        break;
                    case XType.XInteger:
                        Result = this.GetInteger();
                        break;
                    case XType.XString:
                        Result = Convert.ToInt64(this.GetString());
                        break;
                    case XType.XDouble:
                        Result = (long)(Math.Round(this.GetDouble()));
                        break;
                    case XType.XBoolean:
                        Result = Convert.ToInt64(this.GetBool());
                        break;
                    case XType.XStream:
                        break;
                }
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        /// <summary>
        /// Returns "" for nodes, stream items and failures; other types are formatted from their
        /// own getter.
        /// </summary>
        public String GetString()
        {
            String Result = "";
            try
            {
                switch (this.DType)
                {
                    case XType.XNode:
                        Result = "";
                        break;
                    case XType.X64:
                        Result = this.GetInt64().ToString();
                        break;
                    case XType.XInteger:
                        Result = this.GetInteger().ToString();
                        break;
                    case XType.XString:
                        this.Host.Memory.Stream.Position = this.Offset;
                        Result = this.Host.Memory.ReadString();
                        break;
                    case XType.XDouble:
                        // Convert.ToString formats with the current culture, so 1.5 may come out
                        // as "1,5".
                        Result = Convert.ToString(this.GetDouble());
                        break;
                    case XType.XBoolean:
                        // A boolean gives "True" or "False".
                        Result = Convert.ToString(this.GetBool());
                        break;
                    case XType.XStream:
                        break;
                }
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        /// <summary>
        /// Only XDouble is read directly. Strings are parsed with the current culture, and a failed
        /// parse or a stream item gives 0.
        /// </summary>
        public double GetDouble()
        {
            Double Result = 0;
            try
            {
                switch (this.DType)
                {
                    case XType.XNode:
                        Result = 0;
                        break;
                    case XType.X64:
                        Result = this.GetInt64();
                        break;
                    case XType.XInteger:
                        Result = this.GetInteger();
                        break;
                    case XType.XString:
                        Result = Convert.ToDouble(this.GetString());
                        break;
                    case XType.XDouble:
                        this.Host.Memory.Stream.Position = this.Offset;
                        Result = this.Host.Memory.ReadDouble();
                        break;
                    case XType.XBoolean:
                        Result = Convert.ToDouble(this.GetBool());
                        break;
                }
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        /// <summary>
        /// Copies the blob behind this item into AStream. The result is true only when the item is
        /// a stream item and its ID matches an entry.
        /// </summary>
        public Boolean GetStream(Stream AStream)
        {
            Boolean Result = false;
            try
            {
                if (this.DType == XType.XStream)
                {
                    Int32 StreamID = this.GetStreamID();
                    Int32 I;
                    Boolean StreamFound = false;
                    for (I = 0; I < this.Host.StreamLib.Streams.Count(); I++)
                    {
                        // The loop does not stop at the first match, so duplicate IDs would copy
                        // each matching blob into AStream in list order.
                        if (this.Host.StreamLib.Streams[I].ID == StreamID)
                        {
                            this.Host.StreamLib.ReadStream(I, AStream);
                            StreamFound = true;
                        }
                    }
                    Result = StreamFound;
                }
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        /// <summary>
        /// Reads the integer at this item's offset whatever its type, so the value is an ID only
        /// for stream items. It returns -1 if the read throws.
        /// </summary>
        public Int32 GetStreamID()
        {
            Int32 Result = -1;
            try
            {

                this.Host.Memory.Stream.Position = this.Offset;
                Result = this.Host.Memory.ReadInteger();
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        public TXStream GetStreamItem()
        {
            TXStream Result = null;
            try
            {
                // The lookup by ID goes through the host; the result is null if that call throws.
                Result = this.Host.GetStreamById(this.GetStreamID());
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        /// <summary>
        /// Replaces any existing file at OutFile with the blob bytes, using GetStream.
        /// </summary>
        public void ExtractFile(String OutFile)
        {
            Stream Stream = null;
            try
            {
                if(File.Exists(OutFile))
                {
                    File.Delete(OutFile);
                }
                Stream = new FileStream(OutFile, FileMode.Create);
            }
            finally
            {
               this.GetStream(Stream);
            }
            Stream.Close();
        }
        /// <summary>
        /// True when any library entry has the ID read at this item's offset. The item's type is
        /// not checked first.
        /// </summary>
        public Boolean CheckStream()
        {
            Boolean Result = false;
            try
            {
                Int32 I;
                Int32 StreamID = this.GetStreamID();
                Boolean StreamFound = false;
                for (I = 0; I < this.Host.StreamLib.Streams.Count(); I++)
                {
                    if (this.Host.StreamLib.Streams[I].ID == StreamID)
                    {
                        StreamFound = true;
                    }
                }
                Result = StreamFound;
            }
            catch (Exception e)
            {

            }
            return Result;
        }
        /// <summary>
        /// For stream items, this removes the referenced library entry by ID without compiling.
        /// Other types leave the memory store untouched.
        /// </summary>
        public void Cleanup()
        {
            if (this.DType == XType.XStream)
            {
                this.Host.Memory.Stream.Position = this.Offset;
                this.Host.StreamLib.DeleteStreamByID(this.Host.Memory.ReadInteger(), false);
            }
        }
        public override String ToString()
        {
            String Result = "";
            switch (this.DType)
            {
                case XType.XNode:
                    break;
                case XType.X64:
                    Result = this.GetInt64().ToString();
                    break;
                case XType.XInteger:
                    Result = this.GetInteger().ToString();
                    break;
                case XType.XString:
                    Result = this.GetString();
                    break;
                case XType.XDouble:
                    Result = this.GetDouble().ToString();
                    break;
                case XType.XBoolean:
                    Result = this.GetBool().ToString();
                    break;
                case XType.XStream:
                    break;
            }
            // Produces "Name = value"; nodes and stream items give "Name = " with nothing after
            // it.
            Result = this.Name + " = " + Result;
            return Result;
            
        }
    }

    /// <summary>
    /// XObject node
    /// </summary>
    public class TXNode : TXObject
    {
        /// <summary>
        /// Array of Items
        /// </summary>       
        public List<TXItem> Items = new List<TXItem>();
        /// <summary>
        /// Array of Nodes
        /// </summary>
        public List<TXNode> Nodes = new List<TXNode>();
        /// <summary>
        /// Constructor for the Node
        /// </summary>
        public TXNode(TXms aHost, TXObject AParent)
        {
            Host = aHost;
            Parent = AParent;
        }
        /// <summary>
        /// Add a new XObject Node
        /// </summary>
        public TXNode NewNode(String AName)
        {
            // Always appends, even if the name is already used. Later name lookups only ever find
            // the first node with that name.
            Nodes.Add(new TXNode(this.Host, this));          
            Nodes.Last().Name = AName;
            return Nodes.Last();
        }
        /// <summary>
        /// Add a new XObject Item
        /// </summary>
        public TXItem NewItem(String AName)
        {
            Items.Add(new TXItem(Host, this));
            Items.Last().Name = AName;           
            return Items.Last();
        }
        /// <summary>
        /// return the XObject Node
        /// </summary>
        public TXNode GetNode(String AName)
        {
            TXNode Result;
            // Matching ignores case through ToLower, so GetNode("Config") returns an existing
            // "config". A missing name creates and returns a new child rather than null.
            Result = (Nodes.FirstOrDefault(x => x.Name.ToLower() == AName.ToLower()));
            if (Result == null)
            {
                return this.NewNode(AName);
            }
            else
            {
                return Result;
            }
        }

        /// <summary>
        /// Return the XObject Item
        /// </summary>
        public TXItem GetItem(String AName)
        {
            TXItem Result;
            // Works the same way as GetNode, but over items: it finds the first item by name
            // ignoring case, or creates one.
            Result = (Items.FirstOrDefault(x => x.Name.ToLower() == AName.ToLower()));
            if (Result == null)
            {
                return this.NewItem(AName);
            }
            else
            {
                return Result;
            }
        }
        /// <summary>
        /// Does Node Exists
        /// </summary>
        public Boolean NodeExists(String AName)
        {
            // Uses the same case-insensitive match as GetNode but never creates a node.
            return ((Nodes.FirstOrDefault(x => x.Name.ToLower() == AName.ToLower()))) != null;
        }
        /// <summary>
        /// Does Item Exists
        /// </summary>
        public Boolean ItemExists(String AName)
        {
            return ((Items.FirstOrDefault(x => x.Name.ToLower() == AName.ToLower()))) != null;
        }
        /// <summary>
        /// Get the array index of the specified Node
        /// </summary>
        public Int32 NodeIDByName(String AName)
        {
            // Returns the list position of the first case-insensitive match, or -1. That position
            // is what DeleteNode takes.
            int Result;
            for (Result = 0; Result < Nodes.Count(); Result++)
            {
                if (Nodes[Result].Name.ToLower() == AName.ToLower())
                {
                    return Result;
                }
            }
            return -1;
        }

        /// <summary>
        /// Get the array index of the specified Item
        /// </summary>
        public Int32 ItemIDByName(String AName)
        {
            // Returns the list position of the first case-insensitive item match, or -1, for use
            // with DeleteItem.
            int Result;
            for (Result = 0; Result < Items.Count(); Result++)
            {
                if (Items[Result].Name.ToLower() == AName.ToLower())
                {
                    return Result;
                }
            }
            return -1;
        }
        /// <summary>
        /// Delete the specified node
        /// </summary>
        public void DeleteNode(Int32 Index)
        {
            // Indexing throws for a position outside the list. The list is otherwise changed only
            // by removing that node reference.
            Nodes.Remove(Nodes[Index]);            
        }
        /// <summary>
        /// Delete the Specified Item
        /// </summary>
        public void DeleteItem(Int32 Index)
        {
            // Indexing throws for an out-of-range position; otherwise the item at that position is
            // removed.
            Items.Remove(Items[Index]);
        }
        /// <summary>
        /// Clear all nodes and items and sub-nodes of this node
        /// </summary>
        public void Clear()
        {
            // Clears depth first, so each child's subtree is emptied before that child's own
            // Cleanup. Items run Cleanup, which releases their stream entries.
            int I;
            for (I = 0; I < Nodes.Count(); I++)
                {
                    Nodes[I].Clear();
                    Nodes[I].Cleanup();
                }
            for (I = 0; I < Items.Count(); I++)
                {
                    Items[I].Cleanup();
                }
            // The lists are emptied only after both loops, so the index-based loops never see the
            // lists shrink under them.
            Nodes.Clear();
            Items.Clear();

        }
        public void Cleanup()
        {

        }
        /// <summary>
        /// Load Node from an Ini File
        /// </summary>
        public void LoadIni(String IniFile)
        {
            // Each section becomes a child node, reusing an existing one by name, and each entry
            // becomes a string item.
            NodeBuffer.NodeBuffer Ini = new NodeBuffer.NodeBuffer();
            Ini.LoadIniFile(IniFile);
            foreach (var Section in Ini.Root.Children)
            {
                TXNode Node = GetNode(Section.Name);
                foreach (var Entry in Section.Children)
                {
                    // GetItem reuses an existing item, so loading over existing data appends a
                    // fresh string value and retypes that item.
                    Node.GetItem(Entry.Name).SetString(Entry.Value);
                }
            }
        }
        /// <summary>
        /// Save Node as an Ini File
        /// </summary>
        public Boolean SaveIni(String IniFile)
        {
            // Writes only one level: direct child nodes become sections and their items become
            // entries. This node's own items and deeper nodes are not written.
            Boolean Result = false;
            try
            {
                NodeBuffer.NodeBuffer Ini = new NodeBuffer.NodeBuffer();
                Ini.WriteMode();
                foreach (TXNode Node in Nodes)
                {
                    foreach (TXItem Item in Node.Items)
                    {
                        // Values go out through GetString, so numbers and booleans are saved as
                        // text and reload through LoadIni as strings.
                        Ini.setData(Node.Name, Item.Name, Item.GetString());
                    }
                }
                Result = Ini.SaveIniFile(IniFile);
            }
            catch (Exception e)
            {

            }
            // The result is false if building or saving the file throws.
            return Result;
        }
        /// <summary>
        /// Get the Count of Nodes
        /// </summary>
        public Int32 NodeCount()
        {
            return Nodes.Count();
        }
        /// <summary>
        /// Get the Count of Items
        /// </summary>
        public Int32 ItemCount()
        {
            return Items.Count();
        }
        /// <summary>
        /// set the Array to XObject of this node
        /// </summary>
        public void SaveArray(TXObArray AArray)
        {

        }
    }
}
