/*
 * Writes a container at the first path argument, holding a node Info with five typed items and a
 * node Files with one stream item per file, each named after its file; Prepare is given a .tmp
 * path beside the container before anything is added. The container is then loaded into a second
 * TXms, its node tree is printed recursively, and each stream is written into the extract folder
 * under the stream's file name. Last come the statistics and Close.
 */
using System;
using System.IO;
using uXMS;

/// <summary>
/// Packs the files named on the command line and a node of items into a container, saves it,
/// loads it back, prints the tree and the streams, and extracts the files to a folder.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("usage: XmsPack <container> <extract folder> <file>...");
            return;
        }
        TXms xms = new TXms();
        xms.Prepare(args[0] + ".tmp");
        TXNode info = xms.Root.NewNode("Info");
        info.NewItem("Title").SetString("Packed by XmsPack");
        // Counts the file arguments after the container and folder: "c out a.txt b.txt" gives 2.
        info.NewItem("FileCount").SetInteger(args.Length - 2);
        info.NewItem("Ticks").Set64(DateTime.Now.Ticks);
        info.NewItem("Ratio").SetDouble(0.75);
        info.NewItem("Sealed").SetBool(true);
        TXNode files = xms.Root.NewNode("Files");
        for (int i = 2; i < args.Length; i++)
        {
            files.NewItem(Path.GetFileName(args[i])).SetFile(args[i]);
        }
        xms.Save(args[0]);

        TXms loaded = new TXms();
        loaded.Load(args[0]);
        Print(loaded.Root, "");
        Directory.CreateDirectory(args[1]);
        foreach (TXStream stream in loaded.StreamLib.Streams)
        {
            Console.WriteLine("stream " + stream.ID + ": " + stream.Name + ", " + stream.Index.Length + " bytes");
            loaded.ExtractFileByID(Path.Combine(args[1], stream.Filename), stream.ID);
        }
        Console.WriteLine(loaded.Statistics());
        loaded.Close();
    }

    static void Print(TXNode node, string tab)
    {
        Console.WriteLine(tab + "[" + node.Name + "]");
        foreach (TXItem item in node.Items)
        {
            // A stream item prints its stream ID instead of its ToString text.
            Console.WriteLine(tab + "  " + (item.DType == XType.XStream ? item.Name + " = stream " + item.GetStreamID() : item.ToString()));
        }
        foreach (TXNode child in node.Nodes)
        {
            Print(child, tab + "  ");
        }
    }
}
