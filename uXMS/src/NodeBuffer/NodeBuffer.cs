/*
 * Holds INI settings as a two-level tree of bNode (root, then sections, then entries) and moves
 * them between disk and code. LoadIniFile builds the tree through iniNode, and SaveIniFile writes
 * it back as text. Lookups and setData match section and entry names without regard to case. The
 * writemode flag and _root are shared state: WriteMode starts an empty tree for setData, while
 * ReadMode clears it, so reads need LoadIniFile first. The Do* methods read or write one value
 * depending on that flag.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;

namespace NodeBuffer
{
	class iniNode : bNode
	{
		public iniNode(string aName) : base() 
		{
			_name = aName;
		}
		
		/// <summary>
		/// Returns this so LoadNames can build and fill an entry in one expression.
		/// </summary>
		private iniNode setValue(string aValue)
		{
			_value = aValue;
			return this;
		}
		
		/// <summary>
		/// Adds one child per section name, each already filled with its entries, under this node.
		/// </summary>
		public void LoadSections(IniFileName ini)
		{
			var sections = ini.GetSectionNames();
			foreach (var item in sections)
			{
				_children.Add(new iniNode(item).LoadNames(ini));
			}
		}
		
		/// <summary>
		/// Uses this node's own name as the section to list, so it must be set to a section name
		/// first.
		/// </summary>
		public iniNode LoadNames(IniFileName ini)
		{
			var names = ini.GetEntryNames(_name);
			
			foreach (var item in names)
			{
				_children.Add(new iniNode(item).setValue(ini.GetEntryValue(_name, item).ToString()));
			}
			return this;
		}
	}
	
	
	public class NodeBuffer
	{
		private bNode _root;
		/// <summary>
		/// The mode starts as reading, but _root stays null until a load or WriteMode.
		/// </summary>
		private bool writemode = false;
		
		public bool reading
		{
			get{ return !writemode; } 
		}
		
		public bNode Root
		{
			get {return _root;}
		}
		
		public NodeBuffer()
		{
		}
		
		public void WriteMode()
		{
			writemode = true;
			_root = new bNode();
		}
		
		public void ReadMode()
		{
			writemode = false;
			_root = null;
		}
		
		public bool LoadIniFile(String aFilename)
		{
			try
			{
				this.ReadMode();
				IniFileName ini = new IniFileName(aFilename);
				
				// The root is an iniNode because LoadSections lives there, hence the cast below.
				_root = new iniNode("Root");
				((iniNode)_root).LoadSections(ini);
				
				return true;
			}
			catch (Exception)
			{
				// On failure the node built so far is kept, and a read mode is still set.
				return false;
			}
		}
		
		public bool SaveIniFile(String aFilename)
		{
			StringBuilder iniText = new StringBuilder();
			// Writes "[Section]" and then one "Name=Value" line per entry, in tree order.
			foreach (var aSectionNode in _root.Children)
			{		
				iniText.Append("["+aSectionNode.Name+"]");
				iniText.AppendLine();
				foreach (var aEntryNode in aSectionNode.Children)
				{
					iniText.Append(aEntryNode.Name+"="+aEntryNode.Value);
					iniText.AppendLine();
				}
			}
			
			// Any existing file is removed only once the text is built.
			if (File.Exists(aFilename)==true)
				File.Delete(aFilename);
			
			using (StreamWriter iniWriter = new StreamWriter(aFilename))
			{
				iniWriter.Write(iniText.ToString());
			}
			return true;
		
		}
		
		public bool GetIniNode(String aSection, String aEntry,ref bNode aNode)
		{
			// When names differ only in case, the first match in child order wins.
			var sectionNode = (from x in Root.Children where x.Name.ToLower()==aSection.ToLower() select x).FirstOrDefault();
			if (sectionNode == null)
				return false;
			aNode = (from x in sectionNode.Children where x.Name.ToLower()==aEntry.ToLower() select x).FirstOrDefault();
			return aNode!=null;
		}

		public string GetIniNodeValue(String aSection, String aEntry, String aDefault)
		{
			bNode aNode = null;
			if (GetIniNode(aSection,aEntry,ref aNode) == false)
				return aDefault;
			
			return(aNode.Value);
		}
		
		/// <summary>
		/// Any stored text other than "0" counts as true, so "yes" or "" gives true. The default
		/// goes through as "1" or "0".
		/// </summary>
		public bool ReadBool(String aSection, String aEntry, bool aDefault)
		{
			return GetIniNodeValue(aSection, aEntry, aDefault ? "1" : "0") != "0";
		}

		public string ReadString(String aSection, String aEntry, String aDefault)
		{
			return GetIniNodeValue(aSection, aEntry, aDefault);
		}
		
		public int ReadInteger(String aSection, String aEntry, int aDefault)
		{
			// The default is turned into text and parsed back, and stored text that is not a
			// number makes Convert throw.
			return Convert.ToInt32(GetIniNodeValue(aSection,aEntry,aDefault.ToString()) );
		}

		public double ReadDouble(String aSection, String aEntry, double aDefault)
		{
			return Convert.ToDouble(GetIniNodeValue(aSection,aEntry,aDefault.ToString()) );
		}
		
		public void setData(String aSection, String aEntry, String aValue)
		{
			var section = (from x in Root.Children where x.Name.ToLower()==aSection.ToLower() select x).FirstOrDefault();
			if (section == null)
			{
				section = new bNode();
				section.Name = aSection;
				Root.Children.Add(section);
			}
			
			// Matching ignores case, but the name is rewritten below, so
			// setData("Net","PORT","80") on an existing "Port" entry leaves it named "PORT".
			var entry = (from x in section.Children where x.Name.ToLower()==aEntry.ToLower() select x).FirstOrDefault();
			if (entry == null)
			{
				entry = new bNode();
				section.Children.Add(entry);
			}
			entry.Name = aEntry;			
			entry.Value = aValue;
		}
		
		
		/// <summary>
		/// In write mode the flag is stored as "1" or "0", which the read branch turns back into
		/// the same bool.
		/// </summary>
		public void DoBool(String aSection, String aEntry, ref bool aInitValue)
		{
			if (reading==true)
			{
				aInitValue = this.GetIniNodeValue(aSection,aEntry,aInitValue ? "1" : "0") != "0";
			}
			else
			{
				if (aInitValue == true)
					setData(aSection,aEntry,"1");
				else
					setData(aSection,aEntry,"0");
			}			
		}
		
		public void DoString(String aSection, String aEntry, ref string aInitValue)
		{
			if (reading==true)
			{
				aInitValue = this.GetIniNodeValue(aSection,aEntry,aInitValue);
			}
			else
			{
				setData(aSection,aEntry,aInitValue.ToString());
			}			
		}

		public void DoInteger(String aSection, String aEntry, ref int aInitValue)
		{
			if (reading==true)
			{
				aInitValue = Convert.ToInt32(GetIniNodeValue(aSection,aEntry,aInitValue.ToString()) );
			}
			else
			{
				setData(aSection,aEntry,aInitValue.ToString());
			}			
		}

		/// <summary>
		/// Does the same as DoInteger but returns the value, which in write mode is just the
		/// argument.
		/// </summary>
		public int DoInt(String aSection, String aEntry, int aInitValue)
		{
			if (reading==true)
			{
				aInitValue = Convert.ToInt32(GetIniNodeValue(aSection,aEntry,aInitValue.ToString()) );
			}
			else
			{
				setData(aSection,aEntry,aInitValue.ToString());
			}	
			
			return aInitValue;
		}

		public void DoDouble(String aSection, String aEntry, ref double aInitValue)
		{
			if (reading==true)
			{
				aInitValue = Convert.ToDouble(GetIniNodeValue(aSection,aEntry,aInitValue.ToString()) );
			}
			else
			{
				setData(aSection,aEntry,aInitValue.ToString());
			}			
		}
		
	}
}
