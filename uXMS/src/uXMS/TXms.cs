/*
 * Manages a container file that holds a node tree, an in-memory data block and a set of embedded
 * streams, and can also write or read the tree as XML. Prepare, PrepareMemory, PrepareTempFolder
 * or Edit set up a temporary store where added files are staged and set the flags that let Save
 * run; Load reads an existing container and clears those flags again. Save writes the tree, then
 * the stream block and its length, then the memory block and its length. Load finds both blocks by
 * reading those lengths backward from the end of the file. Streams are added to the temporary
 * store through AddStream or AddFile and read back by list index or ID.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;

namespace uXMS
{
    public class TXms
    {
        private int Mode;           // 0=mem, 1=File
        private TXIndex MemoryBlock;
        private TXIndex StreamBlock;

        /// <summary>
        /// CanAdd allows streams to be staged and goes with a writable temporary store. CanTree
        /// lets Save run. CanEdit gates the Prepare methods and Edit.
        /// </summary>
        public bool
        CanAdd,
        CanTree,
        CanEdit;

        public TFileStore Datafile;
        public TDataStore TempFile;
        public TMemoryStore Memory;
        public TXNode Root;
        public TStreamLib StreamLib;

        public string
        TempFilename,
        Filename;


        ////Streaming
        public bool CanStream()
        {
            return false;
        }

        public TXms()
        {
            Root = new TXNode(this, null);
            Root.Name = "";
            Memory = new TMemoryStore();
            TempFile = new TFileStore();
            Datafile = new TFileStore();
            StreamLib = new TStreamLib();
            StreamLib.Host = this;

            // A new container can be edited, but it cannot be saved or added to until a Prepare
            // method is called.
            CanAdd = false;
            CanTree = false;
            CanEdit = true;
        }

        /// <summary>
        /// Stages added files in memory instead of on disk. TempFilename is left empty, so Save has
        /// no file to delete.
        /// </summary>
        public void PrepareMemory()
        {
            if (CanEdit)
            {
                // Clearing the tree, streams and memory block starts a fresh container. The old
                // temporary store is reset before it is replaced.
                Clear();
                TempFile.Reset();
                try
                {
                    TempFile = new TMemoryStore();
                    TempFilename = "";
                }
                finally
                {
                    TempFile.Stream.Position = 0;
                    TempFile.Stream.SetLength(0);
                    CanAdd = true;
                    CanTree = true;
                }
            }
        }

        //Creates a Datastore
        public void Prepare(string ATempFilename)
        {
            if (CanEdit)
            {
                Clear();
                TempFile.Reset();
                // With an empty name no temporary file is made: the tree can still be saved, but
                // streams cannot be added.
                if (ATempFilename != "")
                    try
                    {
                        TempFile = new TFileStore();
                        ((TFileStore)TempFile).CreateFile(ATempFilename, FileMode.Create);
                        TempFilename = ATempFilename;
                    }
                    finally
                    {
                        // The new temporary file is truncated to zero length and rewound, then
                        // adding and saving are enabled.
                        TempFile.Stream.Position = 0;
                        TempFile.Stream.SetLength(0);
                        CanAdd = true;
                        CanTree = true;
                    }
                else
                {
                    CanAdd = false;
                    CanTree = true;
                }
            }
        }

        /// <summary>
        /// Probes xmstemp0, xmstemp1 and so on inside the folder and prepares the first name not
        /// yet taken. For example, if xmstemp0 and xmstemp1 exist, it uses xmstemp2.
        /// </summary>
        public void PrepareTempFolder(string ATempFolder)
        {
            int i = 0;

            while (File.Exists(ATempFolder + "\\xmstemp" + i.ToString()))
            {
                ++i;
            }
            Prepare(ATempFolder + "\\xmstemp" + i.ToString());
        }


        ////LOAD

        public void Load(string AFilename)
        {
            Filename = AFilename;
            Mode = 1;

            Datafile.Reset();
            TempFile.Reset();
            Memory.Reset();

            try
            {
                Datafile.CreateFile(AFilename, FileMode.Open);
            }
            catch (Exception)
            {
                throw;
            }

            // The tree info is read first, ahead of the two blocks at the end of the file.
            Root.Clear();
            Root.ReadInfo(Datafile);
            // The last 8 bytes hold the memory block's length, and the block ends just before
            // them. Example: a 1000-byte file ending in 200 puts the memory block at offset 792
            // with length 200.
            Datafile.Stream.Position = Datafile.Stream.Length - 8;
            MemoryBlock.Offset = Datafile.Stream.Length - 8 - Datafile.ReadInt64();
            MemoryBlock.Length = Datafile.Stream.Length - 8 - MemoryBlock.Offset;

            // The 8 bytes before the memory block hold the stream block's length. Position is read
            // before ReadInt64 advances it, so in the example above a stored 300 gives a start of
            // 784 - 300 = 484 and a length of 792 - 484 - 8 = 300.
            Datafile.Stream.Position = MemoryBlock.Offset - 8;
            StreamBlock.Offset = Datafile.Stream.Position - Datafile.ReadInt64();
            StreamBlock.Length = MemoryBlock.Offset - StreamBlock.Offset - 8;
            StreamLib.LoadStreams(Datafile.Stream, StreamBlock);

            Datafile.Stream.Position = MemoryBlock.Offset;
            Memory.Initialize();
            // The memory block is copied out of the file into the memory store.
            Memory.CopyFrom(Datafile.Stream, MemoryBlock.Length);

            // CanTree is cleared, so Save writes nothing after a load until Edit is called.
            CanEdit = true;
            CanTree = false;
            CanAdd = false;
        }

        /// <summary>
        /// Opens a loaded container for changes by giving it a new temporary store, and does
        /// nothing unless a data file is active. Unlike Prepare, it keeps the tree and the memory
        /// block.
        /// </summary>
        public void Edit(string ATempFilename)
        {
            if (CanEdit && Datafile.Active)
            {
                TempFile.Reset();
                if (ATempFilename != "")
                {
                    try
                    {
                        TempFile = new TFileStore();
                        ((TFileStore)TempFile).CreateFile(ATempFilename, FileMode.Create);
                        TempFilename = ATempFilename;
                    }
                    finally
                    {
                        TempFile.Stream.Position = 0;
                        TempFile.Stream.SetLength(0);
                        CanAdd = true;
                        CanTree = true;
                    }
                }
                else
                {
                    CanAdd = false;
                    CanTree = true;
                }
            }
        }

        /// <summary>
        /// Does nothing when CanTree is false. Otherwise it rewrites AFilename from the tree, the
        /// stream data and the memory store, in the layout Load expects.
        /// </summary>
        public void Save(string AFilename)
        {
            try
            {
                if (CanTree)
                {
                    Mode = 1;
                    Filename = AFilename;

                    if (CanAdd)
                    {
                        // When staging was possible, the temporary store is rewound before the
                        // streams are compiled from it.
                        TempFile.Stream.Position = 0;
                        StreamLib.CompileStreams();
                    }

                    Datafile.Reset();
                    Datafile.CreateFile(AFilename, FileMode.Create);

                    Datafile.Stream.Position = 0;
                    Datafile.Stream.SetLength(0);

                    Root.WriteInfo(Datafile);

                    // Everything written from here up to the length below, including
                    // WriteBackStreams and WriteHeader output, counts as the stream block. The
                    // length is written after the block so that Load can reach the block from the
                    // memory block's offset.
                    StreamBlock.Offset = Datafile.Stream.Position;
                    if (CanAdd)
                    {
                        StreamLib.WriteBackStreams();
                    }
                    StreamLib.WriteHeader(Datafile);

                    StreamBlock.Length = Datafile.Stream.Position - StreamBlock.Offset;
                    Datafile.WriteInt64(StreamBlock.Length);

                    // The memory store is rewound so that all of it is copied, and its length is
                    // then written as the file's last 8 bytes.
                    Memory.Stream.Position = 0;

                    Datafile.CopyFrom(Memory.Stream, Memory.Stream.Length);
                    Datafile.WriteInt64(Memory.Stream.Length);
                    Datafile.FreeStream();

                    if (CanAdd)
                        TempFile.Stream.SetLength(0);
                    TempFile.FreeStream();

                    // The temporary file, if any, is removed after its data has been copied into
                    // the container. CanTree and CanAdd are then cleared.
                    if (!String.IsNullOrEmpty(TempFilename))
                        File.Delete(TempFilename);
                    TempFilename = "";

                    CanEdit = true;
                    CanTree = false;
                    CanAdd = false;
                }
            }
            catch (Exception)
            {
                // On failure the data file is released before the exception propagates, and the
                // temporary file is not deleted.
                Datafile.FreeStream();
                throw;
            }
        }

        /// <summary>
        /// Reads back what SaveXML writes into an emptied tree; every value comes back as a string.
        /// </summary>
        public void LoadXML(string AFilename)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(AFilename);
            Clear();
            LoadXML_LoadNode(Root, doc.DocumentElement);
        }

        public void LoadXML_LoadNode(TXNode ANode, XmlElement AElement)
        {
            ANode.Name = AElement.GetAttribute("Id");
            foreach (XmlElement item in AElement.SelectNodes("I"))
            {
                ANode.NewItem(item.GetAttribute("Id")).SetString(item.GetAttribute("Val"));
            }
            foreach (XmlElement node in AElement.SelectNodes("N"))
            {
                LoadXML_LoadNode(ANode.NewNode(""), node);
            }
        }

        /// <summary>
        /// Writes one node as an N element with its item and child counts. It emits a self-closing
        /// tag when the node has neither items nor children. Names and values are XML-escaped.
        /// </summary>
        public void SaveXML_SaveNode(TXNode ANode, string tab, StreamWriter writer)
        {
            // An unnamed node, including the root that the constructor names "", is renamed to
            // "NoName" in the tree itself before writing. So a tree that is saved and reloaded
            // gets a root named "NoName".
            if (ANode.Name == "")
            {
                ANode.Name = "NoName";
            }
            writer.Write("\n" + tab + "<N Id=\"" + SecurityElement.Escape(ANode.Name) + "\" ICt=\"" + ANode.Items.Count.ToString() + "\" NCt=\"" + ANode.Nodes.Count() + "\"");
            if ((ANode.ItemCount() == 0) && (ANode.NodeCount() == 0))
            {
                writer.Write(" />");
                return;
            }
            else
            {
                writer.Write(">");
            }

            for (int i = 0; i < ANode.Items.Count; ++i)
            {
                writer.Write("\n" + tab + "\t<I Id=\"" + SecurityElement.Escape(ANode.Items[i].Name) + "\" Val=\"" + SecurityElement.Escape(ANode.Items[i].GetString()) + "\"/>");
            }
            for (int i = 0; i < ANode.Nodes.Count; ++i)
            {
                SaveXML_SaveNode(ANode.Nodes[i], tab + "\t", writer);
            }
            writer.Write("\n" + tab + "</N>\n");
        }

        /// <summary>
        /// Writes an XML declaration and then the whole tree from Root. A StreamWriter opened on a
        /// path writes UTF-8, which matches the declaration, and the finally closes it even when
        /// writing fails.
        /// </summary>
        public void SaveXML(string AFilename)
        {
            StreamWriter sw = new StreamWriter(AFilename);
            try
            {
                sw.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

                SaveXML_SaveNode(Root, "", sw);
            }
            finally
            {
                sw.Close();
            }
        }

        /// <summary>
        /// Empties the tree, the stream list and the memory store, but leaves the data and
        /// temporary stores open.
        /// </summary>
        public void Clear()
        {
            Root.Clear();
            StreamLib.Streams.Clear();
            Memory.Reset();
            Memory.Initialize();
        }

        public void Close()
        {
            Clear();
            Datafile.FreeStream();
            TempFile.FreeStream();
            Memory.FreeStream();
        }

        /// <summary>
        /// Sums NodeCount and ItemCount over the root and every descendant through the local
        /// recursive Count. A store that is not active counts as 0 bytes.
        /// </summary>
        public string Statistics()
        {
            int nodes = 0, items = 0;
            void Count(TXNode ANode)
            {
                nodes += ANode.NodeCount();
                items += ANode.ItemCount();
                ANode.Nodes.ForEach(Count);
            }
            long Size(TDataStore AStore) => AStore.Active ? AStore.Stream.Length : 0;
            Count(Root);
            return "Nodes: " + nodes + ", Items: " + items + ", Streams: " + StreamCount() + ", Memory: " + Size(Memory)
                + " bytes, Temp: " + Size(TempFile) + " bytes, Data: " + Size(Datafile) + " bytes";
        }

        public int StreamCount()
        {
            return StreamLib.Streams.Count;
        }

        /// <summary>
        /// Appends the range of AStream given by AOffset and ALen to the end of the temporary store
        /// and records it as a new stream. Returns -1 and does nothing when CanAdd is false.
        /// </summary>
        public int AddStream(string AName, string AFilename, string APath, Stream AStream, long AOffset, long ALen)
        {
            int result = -1;
            if (CanAdd)
            {
                TempFile.Stream.Position = TempFile.Stream.Length;
                StreamLib.Streams.Add(new TXStream());
                TXStream temp = StreamLib.Streams[StreamLib.Streams.Count - 1];
                // The ID is the stream's list position at the time it is added, so the first
                // stream gets 0.
                temp.ID = StreamLib.Streams.Count - 1;
                result = temp.ID;
                temp.Temp = true;
                temp.Name = AName;
                temp.Filename = AFilename;
                temp.Path = APath;
                temp.Index.Offset = TempFile.Stream.Position;
                temp.Index.Length = ALen;

                TXIndex indx = new TXIndex();
                indx.Offset = AOffset;
                indx.Length = ALen;
                // The recorded length is replaced by the length in the index that TempFile.Write
                // returns.
                temp.Index.Length = TempFile.Write(AStream, indx).Length;
            }
            return result;
        }

        /// <summary>
        /// Opens the file read-only, stores it with its bare file name and its folder kept apart,
        /// and closes it afterward. Returns -1 without opening the file when CanAdd is false.
        /// </summary>
        public int AddFile(string AName, string AFilename)
        {
            int result = -1;
            if (CanAdd)
            {
                FileStream stream = new FileStream(AFilename, FileMode.Open, FileAccess.Read);

                try
                {
                    stream.Position = 0;
                    result = AddStream(AName, Path.GetFileName(AFilename), Path.GetDirectoryName(AFilename), stream, 0, stream.Length);
                }
                finally
                {
                    stream.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// A linear scan that keeps the last stream with a matching ID, and returns null when none
        /// matches.
        /// </summary>
        public TXStream GetStreamById(int StreamID)
        {
            TXStream result = null;
            for (int i = 0; i < StreamLib.Streams.Count; ++i)
            {
                if (StreamLib.Streams[i].ID == StreamID)
                {
                    result = StreamLib.Streams[i];
                }
            }
            return result;
        }

        /// <summary>
        /// The same scan, returning the list position instead, or -1 when no stream has the ID.
        /// </summary>
        public int GetStreamIndexById(int StreamID)
        {
            int result = -1;
            for (int i = 0; i < StreamLib.Streams.Count; ++i)
            {
                if (StreamLib.Streams[i].ID == StreamID)
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes any existing output file, then writes the stream with this ID into a new file.
        /// </summary>
        public void ExtractFileByID(string AOutFile, int FID)
        {
            if (File.Exists(AOutFile))
                File.Delete(AOutFile);
            FileStream stream = new FileStream(AOutFile, FileMode.Create);

            try
            {
                ReadStream(GetStreamIndexById(FID), stream);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// AIndex is a list position, not a stream ID. Use ExtractFileByID when holding an ID.
        /// </summary>
        public void ExtractFile(string AOutFile, int AIndex) //AIndex is a StreamIndex
        {
            if (File.Exists(AOutFile))
                File.Delete(AOutFile);

            FileStream stream = new FileStream(AOutFile, FileMode.Create);
            try
            {
                ReadStream(AIndex, stream);
            }
            finally
            {
                stream.Close();
            }
        }

        public void ReadStream(int Index, Stream AStream)
        {
            StreamLib.ReadStream(Index, AStream);
        }
    }
}
