using System;

/// <summary>
/// Reads the INI file named on the command line, prints its sections and entries, sets one entry
/// and saves the file.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.WriteLine("usage: IniEdit <ini file> <section> <entry> <value>");
            return;
        }
        NodeBuffer.NodeBuffer ini = new NodeBuffer.NodeBuffer();
        if (!ini.LoadIniFile(args[0]))
        {
            Console.WriteLine("cannot read " + args[0]);
            return;
        }
        foreach (NodeBuffer.bNode section in ini.Root.Children)
        {
            Console.WriteLine("[" + section.Name + "]");
            foreach (NodeBuffer.bNode entry in section.Children)
            {
                Console.WriteLine("  " + entry.Name + " = " + entry.Value);
            }
        }
        string value = "(none)";
        ini.DoString(args[1], args[2], ref value);
        ini.setData(args[1], args[2], args[3]);
        ini.SaveIniFile(args[0]);
        Console.WriteLine(args[1] + "." + args[2] + ": " + value + " -> " + args[3] + ", saved to " + args[0]);
    }
}
