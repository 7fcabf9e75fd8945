/*
 * Converts structural input objects to and from TUCase trees of named items. Each Get method
 * creates an empty TUCase and adds one item per field through a typed setter such as SetDec,
 * SetInt or SetBool. The matching Set method builds a new object and reads the same keys back with
 * the typed getters. Keys are string literals repeated in both methods of a pair, so renaming a
 * key on one side alone breaks the round trip. The formula methods nest one child case per entry.
 */
using System.Windows.Forms;
using ZensaLia;
using ElvaTec;

namespace XMSTools
{
    public static class XMSHelpers
    {
        /// <summary>
        /// The field procct is stored under the key "EnCT", and SetSeismicCase reads that key back
        /// into procct.
        /// </summary>
        public static TUCase GetSeismicCase(Seismic aClass)
        {
            TUCase X = new TUCase();

            X.AddItem("FPGA").SetDec(aClass.PGA);
            X.AddItem("FLateralDisp").SetDec(aClass.LateralDisp);
            X.AddItem("FActive").SetBool(aClass.Active);
            X.AddItem("LoopLimit").SetInt(aClass.LoopLimit);
            X.AddItem("EnCT").SetInt(aClass.procct);
            return X;
        }

        /// <summary>
        /// Starts from a default Seismic and overwrites each field through a ref getter, which the
        /// language allows on fields but not on properties; the keys must match those written by
        /// GetSeismicCase.
        /// </summary>
        public static Seismic SetSeismicCase(TUCase aCase)
        {
            Seismic X = new Seismic();

            aCase.GetItem("FPGA").GetDec(ref X.PGA);
            aCase.GetItem("FLateralDisp").GetDec(ref X.LateralDisp);
            aCase.GetItem("FActive").GetBool(ref X.Active);
            aCase.GetItem("LoopLimit").GetInt(ref X.LoopLimit);
            aCase.GetItem("EnCT").GetInt(ref X.procct);
            return X;
        }

        /// <summary>
        /// The load case index goes first under "FPLFLoadCase" because SetAbutmentPLFCase needs it
        /// for the AbutmentPLF constructor before it fills in the factors.
        /// </summary>
        public static TUCase GetAbutmentPLFCase(AbutmentPLF aClass)
        {
            TUCase X = new TUCase();

            X.AddItem("FPLFLoadCase").SetInt(aClass.PLFLoadCaseIndex);
            X.AddItem("FFfs1").SetDec(aClass.Ffs1);
            X.AddItem("FFfs2").SetDec(aClass.Ffs2);
            X.AddItem("FFfs3").SetDec(aClass.Ffs3);
            X.AddItem("FFfs4").SetDec(aClass.Ffs4);
            X.AddItem("FFq1").SetDec(aClass.Fq1);
            X.AddItem("FFq2").SetDec(aClass.Fq2);
            X.AddItem("FFq3").SetDec(aClass.Fq3);
            X.AddItem("FFq4").SetDec(aClass.Fq4);
            X.AddItem("FFq5").SetDec(aClass.Fq5);
            X.AddItem("FFq6").SetDec(aClass.Fq6);
            X.AddItem("FFf1").SetDec(aClass.Ff1);
            X.AddItem("FFf2").SetDec(aClass.Ff2);
            return X;
        }

        public static AbutmentPLF SetAbutmentPLFCase(TUCase ACase)
        {
            // The index is read first because the object is constructed from it; each remaining
            // factor is then assigned from its own key.
            AbutmentPLF X = new AbutmentPLF(ACase.GetItem("FPLFLoadCase").GetInt());
            X.Ffs1 = ACase.GetItem("FFfs1").GetDec();
            X.Ffs2 = ACase.GetItem("FFfs2").GetDec();
            X.Ffs3 = ACase.GetItem("FFfs3").GetDec();
            X.Ffs4 = ACase.GetItem("FFfs4").GetDec();
            X.Fq1 = ACase.GetItem("FFq1").GetDec();
            X.Fq2 = ACase.GetItem("FFq2").GetDec();
            X.Fq3 = ACase.GetItem("FFq3").GetDec();
            X.Fq4 = ACase.GetItem("FFq4").GetDec();
            X.Fq5 = ACase.GetItem("FFq5").GetDec();
            X.Fq6 = ACase.GetItem("FFq6").GetDec();
            X.Ff1 = ACase.GetItem("FFf1").GetDec();
            X.Ff2 = ACase.GetItem("FFf2").GetDec();
            return X;
        }

        /// <summary>
        /// Writes only five factors, in a different order from the abutment version; SetWallPLFCase
        /// reads them in this same order under the same keys.
        /// </summary>
        public static TUCase GetWallPLFCase(WallPLF aClass)
        {
            TUCase X = new TUCase();
            X.AddItem("FPLFLoadCase").SetInt(aClass.PLFLoadCaseIndex);
            X.AddItem("FFfs3").SetDec(aClass.Ffs3);
            X.AddItem("FFq2").SetDec(aClass.Fq2);
            X.AddItem("FFq1").SetDec(aClass.Fq1);
            X.AddItem("FFfs2").SetDec(aClass.Ffs2);
            X.AddItem("FFfs1").SetDec(aClass.Ffs1);
            return X;
        }

        public static WallPLF SetWallPLFCase(TUCase ACase)
        {
            WallPLF X = new WallPLF(ACase.GetItem("FPLFLoadCase").GetInt());
            X.Ffs3 = ACase.GetItem("FFfs3").GetDec();
            X.Fq2 = ACase.GetItem("FFq2").GetDec();
            X.Fq1 = ACase.GetItem("FFq1").GetDec();
            X.Ffs2 = ACase.GetItem("FFfs2").GetDec();
            X.Ffs1 = ACase.GetItem("FFfs1").GetDec();

            return X;
        }

        public static TUCase GetPLFRTACase(PLFRTA aClass)
        {
            TUCase X = new TUCase();
            // The RTA case number reuses the "FPLFLoadCase" key from the PLF methods, and
            // SetPLFRTACase passes it to the PLFRTA constructor.
            X.AddItem("FPLFLoadCase").SetInt(aClass._RTACase);
            X.AddItem("fA").SetDec(aClass.A);
            X.AddItem("fB").SetDec(aClass.B);
            X.AddItem("fC").SetDec(aClass.C);
            X.AddItem("fD").SetDec(aClass.D);
            X.AddItem("fE").SetDec(aClass.E);
            X.AddItem("fF").SetDec(aClass.F);
            X.AddItem("fG").SetDec(aClass.G);
            X.AddItem("fH").SetDec(aClass.H);
            X.AddItem("fI").SetDec(aClass.I);
            return X;
        }

        public static PLFRTA SetPLFRTACase(TUCase aCase)
        {
            PLFRTA X = new PLFRTA(aCase.GetItem("FPLFLoadCase").GetInt());
            aCase.GetItem("fA").GetDec(ref X.A);
            aCase.GetItem("fB").GetDec(ref X.B);
            aCase.GetItem("fC").GetDec(ref X.C);
            aCase.GetItem("fD").GetDec(ref X.D);
            aCase.GetItem("fE").GetDec(ref X.E);
            aCase.GetItem("fF").GetDec(ref X.F);
            aCase.GetItem("fG").GetDec(ref X.G);
            aCase.GetItem("fH").GetDec(ref X.H);
            aCase.GetItem("fI").GetDec(ref X.I);
            return X;
        }

        /// <summary>
        /// Stores the UnitUnit value converted to an integer and the entry id at the top level,
        /// then adds one child case per entry under "Data".
        /// </summary>
        public static TUCase GetFormulaCase(Formula aClass)
        {
            TUCase X = new TUCase();
            int i = 0;

            X.AddItem("FormulaType").SetInt(System.Convert.ToInt32(aClass.UnitUnit));
            X.AddItem("DataID").SetInt(aClass.EntryId);
            TUCase DataCase = X.AddCase("Data");

            TUCase EntryCase;
            foreach(FormulaEntry Entry in aClass)
            {
                // Child cases are named by a running counter, so three entries produce children
                // "0", "1" and "2" in enumeration order.
                EntryCase = DataCase.AddCase(i.ToString());

                EntryCase.AddItem("GridID").SetInt(Entry.GridID);
                EntryCase.AddItem("UnitID").SetInt(Entry.UnitID);
                // The three yint values go through SetKNPM and m1, m2 through SetDeg rather than
                // plain SetDec.
                EntryCase.AddItem("yint1").SetKNPM(Entry.yInt1);
                EntryCase.AddItem("yint2").SetKNPM(Entry.yInt2);
                EntryCase.AddItem("yint3").SetKNPM(Entry.yInt3);
                EntryCase.AddItem("m1").SetDeg(Entry.m1);
                EntryCase.AddItem("m2").SetDeg(Entry.m2);
                EntryCase.AddItem("BS").SetStr(Entry.BS);

                i++;
            }

            return X;
        }

        /// <summary>
        /// Builds the same layout as GetFormulaCase, but the items and the data case are added
        /// without names, so the order of these calls is the only thing that tells the values
        /// apart.
        /// </summary>
        public static TUCase GetTFormulaCase(Formula aClass)
        {
            TUCase X = new TUCase();
            int i = 0;

            X.AddItem().SetInt(System.Convert.ToInt32(aClass.UnitUnit));
            X.AddItem().SetInt(aClass.EntryId);
            TUCase DataCase = X.AddCase();

            TUCase EntryCase;
            foreach (FormulaEntry Entry in aClass)
            {
                // Entry cases are still named by the counter, as in GetFormulaCase.
                EntryCase = DataCase.AddCase(i.ToString());

                EntryCase.AddItem().SetInt(Entry.GridID);
                EntryCase.AddItem().SetInt(Entry.UnitID);
                EntryCase.AddItem().SetKNPM(Entry.yInt1);
                EntryCase.AddItem().SetKNPM(Entry.yInt2);
                EntryCase.AddItem().SetKNPM(Entry.yInt3);
                EntryCase.AddItem().SetDeg(Entry.m1);
                EntryCase.AddItem().SetDeg(Entry.m2);
                EntryCase.AddItem().SetStr(Entry.BS);

                i++;
            }

            return X;
        }

    }

}
