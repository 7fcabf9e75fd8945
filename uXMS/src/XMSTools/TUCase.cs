using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;

namespace XMSTools
{
    /// <summary>
    /// This class resembles p5Items in AW5
    /// </summary>
    public class TUItem
    {
        /// <summary>
        /// Item Name Variable
        /// </summary>
        public String Name = String.Empty;

        /// <summary>
        /// Item Value Variable
        /// </summary>
        public Object Val;

        /// <summary>
        /// Item Dimension Variable
        /// </summary>
        public int Dimension;

        /// <summary>
        /// Item Dimension Units
        /// </summary>
        public int DUnit;

        /// <summary>
        /// Item Data Type on the system
        /// </summary>
        public int DType;

        ~TUItem()
        {
        }

        /// <summary>
        /// ReadBool already returns false for a wrong or null value, so the catch here adds only a
        /// second guard.
        /// </summary>
        public bool GetBool()
        {
            bool i = false;
            try
            {
                i = ReadBool();
            }
            catch (Exception) { }
            return i;
        }

        /// <summary>
        /// The ref overloads store the result in the argument and also return it, so one call can
        /// fill a variable and test it.
        /// </summary>
        public bool GetBool(ref bool aBool)
        {
            return (aBool = GetBool());
        }

        /// <summary>
        /// Gives the stored double only when DType is 1; an int, bool or string item reads as 0
        /// here, with no unit conversion.
        /// </summary>
        public double GetDec()
        {
            double i = 0;
            try
            {
                i = ReadDec();
            }
            catch (Exception) { }
            return i;
        }

        public double GetDec(ref double aDec)
        {
            return (aDec = GetDec());
        }

        public double GetDeg()
        {
            double i = 0;
            try
            {
                // Converts the stored decimal from its own unit to unit 1 of its dimension; for
                // Dimension 12 that is "Degree" in the unit table, so a value set by SetRad(1.0)
                // reads back as 57.2957795130823.
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 1);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetDeg(ref double adouble)
        {
            return (adouble = GetDeg());
        }

        /// <summary>
        /// Converts to unit 2 of the item's own dimension, which is Inches only for Dimension 0: an
        /// item set by SetM(1.0) reads 39.3700787, while an item of another dimension gets that
        /// dimension's unit 2 factor instead.
        /// </summary>
        public double GetIN()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 2);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetIN(ref double adouble)
        {
            return (adouble = GetIN());
        }

        public int GetInt()
        {
            int i = 0;
            try
            {
                // Unit 4 of Dimension 17 is "Integer"; Convert takes the value as a double, and the
                // converted value is rounded as ReadInt rounds.
                i = Convert.ToInt32(uCDims.Convert(DType == 2 ? ReadInt() : ReadDec(), Dimension, DUnit, 4));//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public int GetInt(ref int aInt)
        {
            return (aInt = GetInt());
        }

        /// <summary>
        /// This and the following getters down to GetM3 all convert to unit 0 of the item's
        /// dimension without checking which dimension it is, so GetKG on a length set by
        /// SetMM(2500) returns 2500 * 1 / 1000 = 2.5.
        /// </summary>
        public double GetKG()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetKG(ref double adouble)
        {
            return (adouble = GetKG());
        }

        /// <summary>
        /// The Dimension 8 factors are all 1, so for an item set by SetKGPM3 this returns the
        /// stored value unchanged.
        /// </summary>
        public double GetKGPM3()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetKGPM3(ref double adouble)
        {
            return (adouble = GetKGPM3());
        }

        /// <summary>
        /// If uCDims.Convert fails it returns a boxed int 0, the double cast then throws, and the
        /// catch leaves the result at 0.
        /// </summary>
        public double GetKN()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetKN(ref double adouble)
        {
            return (adouble = GetKN());
        }

        public double GetKNM()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetKNM(ref double adouble)
        {
            return (adouble = GetKNM());
        }

        public double GetKNPM()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetKNPM(ref double adouble)
        {
            return (adouble = GetKNPM());
        }

        public double GetKNPM3()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetKNPM3(ref double adouble)
        {
            return (adouble = GetKNPM3());
        }

        public double GetKPa()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetKPa(ref double adouble)
        {
            return (adouble = GetKPa());
        }

        public double GetM()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetM(ref double adouble)
        {
            return (adouble = GetM());
        }

        public double GetM2()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetM2(ref double adouble)
        {
            return (adouble = GetM2());
        }

        public double GetM3()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetM3(ref double adouble)
        {
            return (adouble = GetM3());
        }

        /// <summary>
        /// Converts to unit 4; for a length set by SetM(2.0) the factor is 1000 / 1, giving 2000.
        /// </summary>
        public double GetMM()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 4);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetMM(ref double adouble)
        {
            return (adouble = GetMM());
        }

        /// <summary>
        /// A value set by SetDeg(180) has DUnit 1, so the factor is 1 / 57.2957795130823 and the
        /// result is about 3.14159.
        /// </summary>
        public double GetRad()
        {
            double i = 0;
            try
            {
                i = (double)uCDims.Convert(GetDec(), Dimension, DUnit, 0);//(object Val, int ADim, int Unit1, int Unit2)
            }
            catch (Exception) { }
            return i;
        }

        public double GetRad(ref double adouble)
        {
            return (adouble = GetRad());
        }

        /// <summary>
        /// Returns text only for DType 3; numbers and bools are not formatted, so a decimal item
        /// gives an empty string.
        /// </summary>
        public String GetStr()
        {
            string i = "";
            try
            {
                i = ReadStr();
            }
            catch (Exception) { }
            return i;
        }

        public String GetStr(ref String aString)
        {
            return (aString = GetStr());
        }

        /// <summary>
        /// The unboxing cast succeeds only when Val holds a bool; an int, double, string or null
        /// falls into the catch and gives false, whatever DType says.
        /// </summary>
        public bool ReadBool()
        {
            bool i = false;
            try
            {
                i = (bool)Val;
            }
            catch (Exception) { }
            return i;
        }

        /// <summary>
        /// Only DType 1 is read; a bool, int or string item gives 0, and an int item is not
        /// widened, so DType 2 values must be read with ReadInt.
        /// </summary>
        public double ReadDec()
        {
            double i = 0;
            try
            {
                if (DType == 1)
                {
                    i = (double)Val;
                }
            }
            catch (Exception) { }
            return i;
        }

        /// <summary>
        /// Math.Round rounds halves to the even neighbour, so a stored 2.5 gives 2 and 3.5 gives 4;
        /// a non-numeric item gives 0 because ReadDec does.
        /// </summary>
        public int ReadInt()
        {
            int i = 0;
            try
            {
                if (DType == 2)
                {
                    i = (int)Val;
                }
                else i = (int)Math.Round(ReadDec());
            }
            catch (Exception) { }
            return i;
        }

        public String ReadStr()
        {
            string i = "";
            try
            {
                // Only DType 3 holds a string; other types give an empty string.
                if (DType == 3)
                {
                    i = (string)Val;
                }
            }
            catch (Exception) { }
            return i;
        }

        /// <summary>
        /// The Write methods change only Val and DType; Dimension and DUnit keep whatever they
        /// held, so a Write after SetKN leaves the item marked as a force.
        /// </summary>
        public void WriteBool(bool AVal)
        {
            try
            {
                Val = AVal;
                DType = 0;
            }
            catch (Exception) { }
        }

        public void WriteDec(double AVal)
        {
            try
            {
                Val = AVal;
                DType = 1;
            }
            catch (Exception) { }
        }

        public void WriteInt(int AVal)
        {
            try
            {
                Val = AVal;
                DType = 2;
            }
            catch (Exception) { }
        }

        public void WriteStr(String AVal)
        {
            try
            {
                Val = AVal;
                DType = 3;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each Set method fixes Dimension and DUnit first and then writes through the matching
        /// Write method, so value, type tag and unit change together.
        /// </summary>
        public void SetBool(bool AVal)
        {
            try
            {
                Dimension = 15; DUnit = 0;
                WriteBool(AVal);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Dimension 17 is Decimal and unit 0 its base, so a plain number carries no physical unit.
        /// </summary>
        public void SetDec(double AVal)
        {
            try
            {
                Dimension = 17; DUnit = 0;
                WriteDec(AVal);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stores degrees as given, tagged with DUnit 1, rather than converting them to radians;
        /// GetRad does the conversion on reading.
        /// </summary>
        public void SetDeg(double AVal)
        {
            try
            {
                Dimension = 12; DUnit = 1; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetIN(double AVal)
        {
            try
            {
                Dimension = 0; DUnit = 2; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Stores a boxed int with DType 2, so ReadDec and GetDec on this item give 0 while ReadInt
        /// gives the value.
        /// </summary>
        public void SetInt(int AVal)
        {
            try
            {
                Dimension = 17; DUnit = 4; WriteInt(AVal);
            }
            catch (Exception) { }
        }

        public void SetItem(String AName, double AVal, int ADim, int ADUnit)
        {
            try
            {
                Name = AName;
                SetItem(AVal, ADim, ADUnit);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// SetDec sets Dimension 17 and unit 0, so the given dimension and unit must be assigned
        /// after it; in the other order they would be overwritten. The value is always stored as a
        /// double with DType 1.
        /// </summary>
        public void SetItem(double AVal, int ADim, int ADUnit)
        {
            try
            {
                SetDec(AVal);
                Dimension = ADim; DUnit = ADUnit;
            }
            catch (Exception) { }
        }

        public void SetKG(double AVal)
        {
            try
            {
                Dimension = 7; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetKGPM3(double AVal)
        {
            try
            {
                Dimension = 8; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetKN(double AVal)
        {
            try
            {
                Dimension = 3; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetKNM(double AVal)
        {
            try
            {
                Dimension = 11; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetKNPM(double AVal)
        {
            try
            {
                Dimension = 4; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetKNPM3(double AVal)
        {
            try
            {
                Dimension = 6; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetKPa(double AVal)
        {
            try
            {
                Dimension = 5; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetM(double AVal)
        {
            try
            {
                Dimension = 0; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetM2(double AVal)
        {
            try
            {
                Dimension = 1; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetM3(double AVal)
        {
            try
            {
                Dimension = 2; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Keeps millimeters as given, tagged with unit 4 of Distance; GetM divides by 1000 when
        /// reading.
        /// </summary>
        public void SetMM(double AVal)
        {
            try
            {
                Dimension = 0; DUnit = 4; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        public void SetRad(double AVal)
        {
            try
            {
                Dimension = 12; DUnit = 0; WriteDec(AVal);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Dimension 16 is String, which uCDims.Convert passes through unchanged.
        /// </summary>
        public void SetStr(String AVal)
        {
            try
            {
                Dimension = 16; DUnit = 0; WriteStr(AVal);
            }
            catch (Exception) { }
        }   
    }

    /// <summary>
    /// A list of cases whose ClearAll empties the whole subtree below it rather than only the top
    /// level.
    /// </summary>
    public class CaseList : List<TUCase>
    {
        public void ClearAll()
        {
            // Each child's Cases list is emptied recursively before this list drops the children;
            // the children's Items lists are not touched.
            foreach (TUCase aCase in this)
            {
                aCase.Cases.ClearAll();
            }
            this.Clear();
        }   
    }

    /// <summary>
    /// This replicates the xmsData class in AW5.
    /// </summary>
    public class TUCase
    {
        public TUCase()
        {
        }

        public TUCase(String aName)
        {
            Name = aName;
        }
        
        /// <summary>
        /// Appends Count unnamed cases after any already present; a Count of zero or less adds
        /// none.
        /// </summary>
        public void CreateCases(int Count)
        {
            for (int i = 0; i < Count; i++)
                NewCase();
        }

        public void CreateItems(int Count)
        {
            for (int i = 0; i < Count; i++)
                NewItem();
        }

        ~TUCase()
        {
            // The finalizer empties this case's own lists only, not the cases in them, which a
            // caller may still hold.
            Cases.Clear();
            Items.Clear();
        }

        /// <summary>
        /// This adds a new case to the tree.
        /// </summary>
        /// <returns>Pointer to the new case</returns>
        public TUCase NewCase()
        {
            // AddCase(TUCase) appends and returns the same object, so the caller gets the case
            // that is now in the list.
            return this.AddCase(new TUCase());
        }

        public TUCase NewCase(String AName)
        {
            return this.AddCase(AName);
        }

        public TUItem NewItem(String AName)
        {
            return this.AddItem(AName);
        }

        public TUItem NewItem()
        {
            return this.AddItem();
        }

        /// <summary>
        /// The NewCase, AddCase and NewItem overloads call one another, and every path ends in
        /// AddCase(TUCase) or AddItem(TUItem), which do the only list Add. Names are not checked,
        /// so duplicates are allowed.
        /// </summary>
        public TUCase AddCase(String AName)
        {
            TUCase i = NewCase();
            i.Name = AName;
            return i;
        }

        public TUCase AddCase()
        {
            return this.NewCase();
        }

        public TUCase AddCase(TUCase ACase)
        {
            this.Cases.Add(ACase);
            return ACase;
        }

        public TUItem AddItem(TUItem AItem)
        {
            this.Items.Add(AItem);
            return AItem;
        }
        
        public TUItem AddItem(String AName)
        {
            TUItem i = new TUItem();
            i.Name = AName;
            return this.AddItem(i);
        }

        public TUItem AddItem()
        {
            TUItem i = new TUItem();
            return this.AddItem(i);
        }

        /// <summary>
        /// Matches names ignoring case through ToLower and returns the first match; when there is
        /// none it appends a new case with that name, so it never returns null. A null AName
        /// throws.
        /// </summary>
        public TUCase GetCase(String AName)
        {
            TUCase i = Cases.Where(x => x.Name.ToLower() == AName.ToLower()).FirstOrDefault();
            if (i == null)
                i = AddCase(AName);
            return i;
        }

        /// <summary>
        /// Unlike GetCase, a missing item is not created and the result is null.
        /// </summary>
        public TUItem GetItem(String AName)
        {
            AName = AName.ToLower();
            TUItem i = Items.Where(x => x.Name.ToLower() == AName).FirstOrDefault();
            return i;
        }

        public int CCount
        {
            get { return this.Cases.Count(); }
        }

        public int ICount
        {
            get { return this.Items.Count(); }
        }

        public bool CaseExists(String AName)
        {
            AName = AName.ToLower();
            return Cases.Where(x => x.Name.ToLower() == AName).Count() > 0;
        }

        /// <summary>
        /// Returns the list index of the first case whose name matches ignoring case, or -1; the
        /// FindIndex call looks up that same object again, so a case added twice gives its first
        /// position.
        /// </summary>
        public int CaseID(String AName)
        {
            AName = AName.ToLower();
            foreach (TUCase Case in Cases)
            {
                if (Case.Name.ToLower() == AName)
                    return Cases.FindIndex(X => X == Cases[Cases.IndexOf(Case)]);
            }
            return -1;
        }

        public bool ItemExists(String AName)
        {
            AName = AName.ToLower();
            return Items.Where(x => x.Name.ToLower() == AName).Count() > 0;
        }

        public int ItemID(String AName)
        {
            AName = AName.ToLower();
            foreach (TUItem Item in Items)
            {
                if (Item.Name.ToLower() == AName)
                    return Items.FindIndex(X => X == Items[Items.IndexOf(Item)]);
            }
            return -1;
        }

        /// <summary>
        /// Removes all sub-cases, recursively through CaseList.ClearAll, and all items; Name is
        /// kept.
        /// </summary>
        public void Clear()
        {
            Cases.ClearAll();
            Items.Clear();
        }

        /// <summary>
        /// As in SetItem, SetDec tags the item Decimal first, and the given dimension and unit
        /// replace that afterwards. The result is null only if an exception is caught.
        /// </summary>
        public TUItem AddItem(String AName, double Value, int Dim, int Uni)
        {
            TUItem i = null;
            try
            {
                i = NewItem(AName);
                i.SetDec(Value);
                i.Dimension = Dim;
                i.DUnit = Uni;
            } catch(Exception){}
            return i;
        }

        /// <summary>
        /// Makes this case a deep copy of ACase: its tree is cleared, each sub-case is rebuilt
        /// recursively and each item is copied by value according to its DType. Returns this, or
        /// null if an exception was caught part-way, which can leave a partial copy.
        /// </summary>
        public TUCase AssignCase(TUCase ACase)
        {
            TUCase i = null;
            try
            {
                // Clearing first is what lets the loops below address the new case and item at
                // index j; it also means ACase must be a different case, since this one is emptied
                // before it is read.
                this.Clear();
                this.Name = ACase.Name;

                //--Cases
                for (int j = 0; j < ACase.CCount; j++)
                {
                    // The copy goes into a fresh case, so later changes to ACase's sub-cases do
                    // not reach this tree.
                    this.AddCase(new TUCase());
                    this.Cases[j].AssignCase(ACase.Cases[j]);
                }

                //--Items
                for (int j = 0; j < ACase.ICount; j++)
                {
                    // A new item starts with Val null and DType 0; a DType outside 0 to 3 matches
                    // no branch, so the copy keeps those defaults but still takes the source's
                    // dimension, unit and name.
                    NewItem();
                    switch (ACase.Items[j].DType)
                    {
                        case 0:
                            Items[j].WriteBool(ACase.Items[j].ReadBool());
                            break;
                        case 1:
                            Items[j].WriteDec(ACase.Items[j].ReadDec());
                            break;
                        case 2:
                            Items[j].WriteInt(ACase.Items[j].ReadInt());
                            break;
                        case 3:
                            Items[j].WriteStr(ACase.Items[j].ReadStr());
                            break;
                    }
                    Items[j].Dimension = ACase.Items[j].Dimension;
                    Items[j].DUnit = ACase.Items[j].DUnit;
                    Items[j].Name = ACase.Items[j].Name;
                }

                //finishing
                i = this;
            }catch(Exception) { }
            return i;
        }

        /// <summary>
        /// Makes text fit inside a double-quoted XML attribute: &amp; becomes an XML entity, and
        /// the quote, angle brackets and backslash become $$20 to $$23, so a&lt;b becomes a$$21b.
        /// </summary>
        public static string Sanitize(string aStr)
        {
            //this sanitize is for dummying out characters for quotes and things like that
            aStr = aStr.Replace("&", "&amp;"); // & (the XML reader turns it back)
            aStr = aStr.Replace("\"", "$$20"); //"
            aStr = aStr.Replace("<", "$$21"); //<
            aStr = aStr.Replace(">", "$$22"); //>
            aStr = aStr.Replace("\\", "$$23"); // backslash
            return aStr;
        }

        /// <summary>
        /// Reverses only the four $$ codes; &amp;amp; is left alone because the XML parser has
        /// already turned it into &amp; by the time a value arrives here.
        /// </summary>
        public static string Desanitize(string aStr)
        {
            aStr = aStr.Replace("$$20", "\"");
            aStr = aStr.Replace("$$21", "<");
            aStr = aStr.Replace("$$22", ">");
            aStr = aStr.Replace("$$23", "\\");
            return aStr;
        }

        /// <summary>
        /// Appends to this case without clearing it; the root element's children become sub-cases
        /// and the root's attributes become items of this case itself.
        /// </summary>
        public void LoadXML(string aFilename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(aFilename);
            AddXmlNode(xmlDoc.DocumentElement, this);
        }

        public void LoadXMSXML(string aFilename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(aFilename);
            AddXMSXmlNode(xmlDoc.DocumentElement, this);
        }

        /// <summary>
        /// Same as LoadXMSXML but from text, such as the string GetXML returns; it too appends
        /// rather than replaces.
        /// </summary>
        public void SetXML(string aXML)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(aXML);
            AddXMSXmlNode(xmlDoc.DocumentElement, this);
        }

        /// <summary>
        /// Loads a standard XML file: every element becomes a case,
        /// every attribute becomes a string item.
        /// </summary>
        /// <param name="inXmlNode"></param>
        /// <param name="inTreeNode"></param>
        void AddXmlNode(XmlNode inXmlNode, TUCase inTreeNode)
        {
            // Depth first: every child subtree is built before this node's own attributes are
            // added as items.
            if (inXmlNode.HasChildNodes)
            {
                XmlNode xmlNode;
                TUCase subNode;

                XmlNodeList nodes = inXmlNode.ChildNodes;
                // Text nodes and comments are child nodes too, so they also become cases, named
                // "#text" or "#comment", with no items.
                for (int i = 0; i < nodes.Count; i++)
                {
                    xmlNode = inXmlNode.ChildNodes[i];
                    inTreeNode.Cases.Add(new TUCase(xmlNode.Name));
                    // The new case is the last one, after any the case already had.
                    subNode = inTreeNode.Cases.Last();
                    AddXmlNode(xmlNode, subNode);
                }
            }
            TUItem item;
            // For text and comment nodes Attributes is null.
            if (inXmlNode.Attributes != null)
            foreach (System.Xml.XmlAttribute itemXml in inXmlNode.Attributes)
            {
                // Each attribute becomes a string item with Dimension 16, so numbers in the file
                // stay text.
                item = new TUItem();
                item.Name = itemXml.Name;
                item.SetStr(itemXml.Value);
                inTreeNode.Items.Add(item);
            }

        }

        /// <summary>
        /// This is for our very native XMS XML Format.
        /// Do not use on random XMLs such as the Design Setup.XML.
        /// Those should use the AddXmlNode method.
        /// </summary>
        /// <param name="inXmlNode"></param>
        /// <param name="inTreeNode"></param>
        void AddXMSXmlNode(XmlNode inXmlNode, TUCase inTreeNode)
        {
            // Each child named N with an Id attribute becomes a sub-case filled recursively; an N
            // without Id is skipped with everything inside it. The ICt and NCt count attributes
            // are not read.
            if (inXmlNode.HasChildNodes)
            {
                XmlNode xmlNode;
                TUCase subNode;

                XmlNodeList nodes = inXmlNode.ChildNodes;
                for (int i = 0; i < nodes.Count; i++)
                {
                    xmlNode = inXmlNode.ChildNodes[i];
                    if (xmlNode.Name == "N")
                    {
                        foreach (System.Xml.XmlAttribute nodeAtt in xmlNode.Attributes)
                        {
                            if (nodeAtt.Name == "Id")
                            {
                                subNode = new TUCase(nodeAtt.Value);
                                inTreeNode.Cases.Add(subNode);
                                AddXMSXmlNode(xmlNode, subNode);
                            }
                        }
                    }
                    else
                    {
                        // Any other child becomes an item, whatever its element name; Id gives its
                        // name and Val its text after Desanitize, stored through SetStr, so a
                        // saved 1.5 comes back as the string "1.5" with DType 3. A missing Val
                        // leaves Val null.
                        TUItem item = new TUItem();
                        if (xmlNode.Attributes != null)
                        foreach (System.Xml.XmlAttribute itemAtt in xmlNode.Attributes)
                        {
                            if (itemAtt.Name == "Id")
                                item.Name = itemAtt.Value;
                            if (itemAtt.Name == "Val")
                                item.SetStr(Desanitize(itemAtt.Value));
                        }
                        inTreeNode.Items.Add(item);
                    }
                }
            }
        }

        void SaveXML_SaveNode(TUCase ANode, string tab, StreamWriter writer)
        {
            // Empty names are replaced in the tree itself, so saving renames such cases to NoName.
            if (ANode.Name == "")
                ANode.Name = "NoName"; //could break the xml if not literal name given

            // Names are written with XML escapes, which the XML reader turns back.
            writer.Write("\n" + tab + "<N Id=\"" + System.Security.SecurityElement.Escape(ANode.Name) + "\"" + " ICt=\"" + ANode.Items.Count + "\"" + " NCt=\"" + ANode.Cases.Count() + "\"");

            if (ANode.Items.Count == 0 && ANode.Cases.Count == 0)
            {
                writer.Write(" />");
                return;
            }

            writer.Write(">");

            // InvariantCulture keeps a decimal point whatever the machine's locale, so 1.5 is
            // never written as 1,5; a bool is written True or False and a null Val as an empty
            // string.
            for (int i = 0; i < ANode.Items.Count; i++)
            {
                // Every value is written as its text, so it loads back as a string.
                writer.Write("\n" + tab + '\t' + "<I Id=\"" + System.Security.SecurityElement.Escape(ANode.Items[i].Name) + "\" Val=\"" + Sanitize(Convert.ToString(ANode.Items[i].Val, System.Globalization.CultureInfo.InvariantCulture)) + "\"/>");
            }

            // Recurses depth first, after all items of this case have been written.
            for (int i = 0; i < ANode.Cases.Count; i++)
            {
                SaveXML_SaveNode(ANode.Cases[i], tab + '\t', writer);
            }

            writer.Write("\n" + tab + "</N>\n");

        }

        /// <summary>
        /// Builds the same text as SaveXML_SaveNode into a StringBuilder instead of a stream; the
        /// two need to change together to keep saved files and GetXML output alike.
        /// </summary>
        void SaveXML_SaveString(TUCase ANode, string tab, StringBuilder sb)
        {
            if (ANode.Name == "")
                ANode.Name = "NoName"; //could break the xml if not literal name given

            sb.Append("\n" + tab + "<N Id=\"" + System.Security.SecurityElement.Escape(ANode.Name) + "\"" + " ICt=\"" + ANode.Items.Count + "\"" + " NCt=\"" + ANode.Cases.Count() + "\"");

            if (ANode.Items.Count == 0 && ANode.Cases.Count == 0)
            {
                sb.Append(" />");
                return;
            }

            sb.Append(">");

            for (int i = 0; i < ANode.Items.Count; i++)
            {
                string tempStr;
                tempStr = Convert.ToString(ANode.Items[i].Val, System.Globalization.CultureInfo.InvariantCulture);
                if (tempStr == null) tempStr = "";
                tempStr = Sanitize(tempStr);
                sb.Append("\n" + tab + '\t' + "<I Id=\"" + System.Security.SecurityElement.Escape(ANode.Items[i].Name) + "\" Val=\"" + tempStr + "\"/>");
            }

            for (int i = 0; i < ANode.Cases.Count; i++)
            {
                SaveXML_SaveString(ANode.Cases[i], tab + '\t', sb);
            }

            sb.Append("\n" + tab + "</N>\n");

        }

        /// <summary>
        /// Creates or overwrites the file; StreamWriter writes UTF-8 without a byte order mark,
        /// matching the declared encoding.
        /// </summary>
        public void SaveXML(String AFilename)
        {
            StreamWriter xmlTextWriter = new StreamWriter(AFilename);

            xmlTextWriter.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            SaveXML_SaveNode(this, "", xmlTextWriter);

            // Close flushes the buffered text to the file.
            xmlTextWriter.Close();
        }

        /// <summary>
        /// Returns the whole tree as text in the format SetXML reads.
        /// </summary>
        public string GetXML()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            SaveXML_SaveString(this, "", sb);

            return sb.ToString();
        }

        /// <summary>
        /// Compared ignoring case by the lookup methods, which call ToLower on it, so it must not
        /// be null.
        /// </summary>
        public String Name = String.Empty;
        /// <summary>
        /// A CaseList, so that Clear can empty the subtree recursively.
        /// </summary>
        public CaseList Cases = new CaseList();
        public List<TUItem> Items = new List<TUItem>();
    }


    /// <summary>
    /// Unit tables indexed by dimension row (0 to 18) and unit column (0 to 4): DimNames names each
    /// row, DimUnits the units in it, and DimConv how many of that unit make one unit 0. Unused
    /// columns hold an empty name and a factor of 1.
    /// </summary>
    public class uCDims
    {

        public static string[] DimNames;
        public static string[,] DimUnits;
        public static double[,] DimConv;

        public static int ConvSDim(int ASDim)
        {
            return 0;
        }

        public static int ConvSUni(int ASUni)
        {
            return 0;
        }

        /// <summary>
        /// Returns the column of a unit name matched ignoring case, or -1 if none, so Inches gives
        /// 2 and Degree gives 1; an empty name gives 0 without searching.
        /// </summary>
        public static int GetUnit(String AUnit)
        {
            int i;
            if (AUnit == "") i = 0;
            else
            {
                i = -1; // Instantiate to Error
                for (int x = 0; x <= DimNames.GetUpperBound(0); x++)
                {
                    for (int y = 0; y <= 4; y++)
                    {
                        if (AUnit.ToLower() == DimUnits[x, y].ToLower())
                        {
                            i = y;
                        }
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Returns the row holding the unit name, matched ignoring case, so Degree gives 12 and
        /// Millimeter 0; an empty name gives 17, Decimal, and an unknown one -1.
        /// </summary>
        public static int GetUnitDim(String AUnit)
        {
            int i;
            if (AUnit == "") i = 17;
            else
            {
                i = -1; // Instantiate to Error
                for (int x = 0; x <= DimNames.GetUpperBound(0); x++)
                {
                    for (int y = 0; y <= 4; y++)
                    {
                        if (AUnit.ToLower() == DimUnits[x, y].ToLower())
                        {
                            i = x;
                        }
                    }
                }
            }
            return i;
        }

        /// <summary>
        /// Matches dimension names exactly, case included; an unknown name gives 0, the same as
        /// Distance, so a miss cannot be told from a match on row 0.
        /// </summary>
        public static int GetDim(String ADim)
        {
            int i = 0;
            for (int x = 0; x <= DimNames.GetUpperBound(0); x++)
            {
                if (ADim == DimNames[x]) i = x;
            }
            return i;
        }

        /// <summary>
        /// Looks both unit names up across all rows and converts within the row found: 2.0 from
        /// Meter to Millimeter gives n 0, u1 0, u2 4, and 2 * 1000 / 1 = 2000. Names are compared
        /// exactly, case included, and an unknown name leaves its column at 0.
        /// </summary>
        public static object Convert(object Val, String Unit1, String Unit2)
        {
            object i = null;
            int x, y;
            int n, u1, u2;

            try
            {
                n = 0; u1 = 0; u2 = 0;

                for (x = 0; x <= DimNames.GetUpperBound(0); x++)
                {
                    // The dimension comes from whichever name matched last; an empty unit name
                    // matches every padding cell.
                    for (y = 0; y <= 4; y++)
                    {
                        if (DimUnits[x, y] == Unit1)
                        {
                            u1 = y;
                            n = x;
                        }

                        if (DimUnits[x, y] == Unit2)
                        {
                            u2 = y;
                            n = x;
                        }
                    }
                }

                i = Convert(Val, n, u1, u2);
            }
            catch{ i = 0; }
            return i;
        }

        /// <summary>
        /// Scales by DimConv[ADim, Unit2] / DimConv[ADim, Unit1], both counted against unit 0: 180
        /// from Degree (1) to Radian (0) in row 12 gives 180 * 1 / 57.2957795130823, about 3.14159.
        /// Equal units and Dimension 16 return Val as it came; otherwise Val must be a boxed
        /// double, and any other value or an out-of-range index gives a boxed int 0.
        /// </summary>
        public static object Convert(object Val, int ADim, int Unit1, int Unit2)
        {
            try
            {
                if (Unit1 == Unit2) return Val;
                else if (ADim == 16) return Val;// do nothing
                else return (double)Val * (DimConv[ADim, Unit2] / DimConv[ADim, Unit1]);
            }
            catch{ return 0;}
        }
        
        /// <summary>
        /// Runs once before any member of uCDims is used, so the tables are filled before any
        /// lookup reads them.
        /// </summary>
        static uCDims()
        {
            DimNames = new string[] { "Distance", "Areas", "Volume", "Force", "Load", "Pressure", "Unit Weight", "Mass", "Density", "Speed", "Acceleration", "Torque", "Angles", "Energy", "Temperature", "Boolean", "String", "Decimal", "Screen" };

            string[,] x = new string[19, 5];

            x[0,0] = "Meter"; x[0,1] = "Foot"; x[0,2] = "Inches"; x[0,3] = "Kilometer"; x[0,4] = "Millimeter";
            x[1,0] = "Sq. Meter"; x[1,1] = ""; x[1,2] = ""; x[1,3] = ""; x[1,4] = "";
            x[2,0] = "Cu. Meter"; x[2,1] = ""; x[2,2] = ""; x[2,3] = ""; x[2,4] = "";
            x[3,0] = "KiloNewton"; x[3,1] = ""; x[3,2] = ""; x[3,3] = ""; x[3,4] = "";
            x[4,0] = "KiloNewton per Meter"; x[4,1] = ""; x[4,2] = ""; x[4,3] = ""; x[4,4] = "";
            x[5,0] = "Kilopascal"; x[5,1] = ""; x[5,2] = ""; x[5,3] = ""; x[5,4] = "";
            x[6,0] = "KiloNewton per Cu. Meter"; x[6,1] = ""; x[6,2] = ""; x[6,3] = ""; x[6,4] = "";
            x[7,0] = "Kilogram"; x[7,1] = ""; x[7,2] = ""; x[7,3] = ""; x[7,4] = "";
            x[8,0] = "Kilogram per Cu. Meter"; x[8,1] = ""; x[8,2] = ""; x[8,3] = ""; x[8,4] = "";
            x[9,0] = "Meter per Second"; x[9,1] = ""; x[9,2] = ""; x[9,3] = ""; x[9,4] = "";
            x[10,0] = "Meter per sq. Second"; x[10,1] = ""; x[10,2] = ""; x[10,3] = ""; x[10,4] = "";
            x[11,0] = "KiloNewton Meter"; x[11,1] = ""; x[11,2] = ""; x[11,3] = ""; x[11,4] = "";
            x[12,0] = "Radian"; x[12,1] = "Degree"; x[12,2] = ""; x[12,3] = ""; x[12,4] = "";
            x[13,0] = "Joules"; x[13,1] = "Calories"; x[13,2] = ""; x[13,3] = ""; x[13,4] = "";
            x[14,0] = "Celcius"; x[14,1] = ""; x[14,2] = ""; x[14,3] = ""; x[14,4] = ""; // Fahrenheit is 1.8 * C + 32, not a plain factor, so it isn't defined.
            x[15,0] = "Boolean"; x[15,1] = ""; x[15,2] = ""; x[15,3] = ""; x[15,4] = "";
            x[16,0] = "String"; x[16,1] = ""; x[16,2] = ""; x[16,3] = ""; x[16,4] = "";
            x[17,0] = "Decimal"; x[17,1] = "Percentage"; x[17,2] = "Ratio"; x[17,3] = "Fraction"; x[17,4] = "Integer";
            x[18, 0] = "Horizontal Pixels"; x[18,1] = ""; x[18,2] = ""; x[18,3] = ""; x[18,4] = "";

            DimUnits = x;
            // Each DimConv row lines up with the DimUnits row of the same index, column for
            // column; row 0 says one meter is 3.280839895 feet, 39.3700787 inches, 0.001
            // kilometers and 1000 millimeters.
            DimConv = new double[,]{ 
            { 1, 3.280839895, 39.3700787, 0.001, 1000 }, {1,1,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1},
            {1,1,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1}, {1,57.2957795130823,1,1,1},
            {1,0.239005736,1,1,1}, {1,1,1,1,1}, {1,1,1,1,1}/*No Conversion Necessary*/, {1,1,1,1,1}/*No Conversion Necessary*/, {1,100,1,1,1}, {1,1,1,1,1}};
        }
    }
}
