/*
 * Converts the program's unit, grid and wall-system objects into TUCase trees and back: each Get
 * method builds a case, and its matching Set method rebuilds an object from a case with the same
 * layout. The wall-system pair is the top level and nests units, unit groups and grid
 * manufacturers, which in turn nest grid groups, grids and formulas, so each level calls the one
 * below. Item and child-case names are the contract between writer and reader. List entries are
 * stored as child cases named "0", "1" and so on, in list order. Unit groups keep only unit IDs,
 * so units must be rebuilt before groups.
 */
using uXMS;
using ElvaTec;
using ZensaLia;
using System.Linq;

namespace XMSTools
{
    internal class WallSystemCaseLoader
    {
        /// <summary>
        /// Writes a unit as a case named after it, holding Desc and ID items, a Properties case of
        /// measured values, three point lists (Profile, Hole, Grid) and two formula cases. ID and
        /// description are written both at top level and inside Properties. SetUnitCase reads both
        /// copies and keeps the Properties one because it reads that one second.
        /// </summary>
        public static TUCase GetUnitCase(ZensaLia.Unit aUnit)
        {
            TUCase Result = new TUCase();

            Result.Name = aUnit.Name;
            Result.AddItem("Desc").SetStr(aUnit.Desc);
            Result.AddItem("ID").SetInt(aUnit.ID);

            TUCase PropCase = Result.AddCase("Properties");

            PropCase.NewItem("ID").SetDec(aUnit.ID);
            PropCase.NewItem("Description").SetStr(aUnit.Desc);
            PropCase.NewItem("InfilledWeight").SetKG(aUnit.Weight);
            PropCase.NewItem("InfillVol").SetM2(aUnit.InVol);
            PropCase.NewItem("SetBack").SetMM(aUnit.SetBack);
            PropCase.NewItem("Cost").SetDec(aUnit.Cost);
            PropCase.NewItem("SetBackAngle").SetDeg(aUnit.SetBackAngle);
            PropCase.NewItem("Mass").SetKG(aUnit.Mass);
            PropCase.NewItem("Density").SetKGPM3(aUnit.Density);
            PropCase.NewItem("Color").SetDec(aUnit.Color);
            PropCase.NewItem("I_Width").SetIN(aUnit.I_Width);
            PropCase.NewItem("I_Height").SetIN(aUnit.I_Height);
            PropCase.NewItem("I_Length").SetIN(aUnit.I_Length);
            PropCase.NewItem("Width").SetMM(aUnit.Width);
            PropCase.NewItem("Height").SetMM(aUnit.Height);
            PropCase.NewItem("Length").SetMM(aUnit.Length);

            TUCase ProfileCase = Result.AddCase("Profile");
            // Each outline point becomes a child case named by its list index, so the third point
            // is case "2" holding items X and Y. SetUnitCase reads the points back by the same
            // index names, which keeps their order.
            for (int i = 0; i < aUnit.outline.Count; i++)
            {
                TUCase PointCase = ProfileCase.AddCase(i.ToString());

                PointCase.NewItem("X").SetInt(aUnit.outline[i].x);
                PointCase.NewItem("Y").SetInt(aUnit.outline[i].y);
            }

            TUCase HoleCase = Result.AddCase("Hole");
            for (int i = 0; i < aUnit.hole.Count; i++)
            {
                TUCase PointCase = HoleCase.AddCase(i.ToString());

                PointCase.NewItem("X").SetInt(aUnit.hole[i].x);
                PointCase.NewItem("Y").SetInt(aUnit.hole[i].y);
            }

            TUCase GridCase = Result.AddCase("Grid");
            for (int i = 0; i < aUnit.grid.Count; i++)
            {
                TUCase PointCase = GridCase.AddCase(i.ToString());

                PointCase.NewItem("X").SetInt(aUnit.grid[i].x);
                PointCase.NewItem("Y").SetInt(aUnit.grid[i].y);
            }

            // The formula case is built unnamed and named after it is added. These exact names,
            // including the space, are the ones SetUnitCase looks up.
            Result.AddCase(GetFormulaCase(aUnit.ShearP)).Name = "Shear Peak";
            Result.AddCase(GetFormulaCase(aUnit.ShearD)).Name = "Shear Disp";

            return Result;
        }

        /// <summary>
        /// Rebuilds a unit from a case laid out by GetUnitCase. Each ref-based getter writes
        /// straight into the matching field of the new unit.
        /// </summary>
        public static ZensaLia.Unit SetUnitCase(TUCase aCase)
        {
            ZensaLia.Unit Result = new ZensaLia.Unit();

            Result.Name = aCase.Name;
            aCase.GetItem("Desc").GetStr(ref Result.Desc);
            aCase.GetItem("ID").GetInt(ref Result.ID);

            TUCase PropCase = aCase.GetCase("Properties");

            // Overwrites the ID taken from the top-level item. The Properties copy was stored as a
            // decimal, so it is rounded back to an integer: 12.0 gives 12.
            Result.ID = (int)System.Math.Round(PropCase.GetItem("ID").GetDec());
            PropCase.GetItem("Description").GetStr(ref Result.Desc);
            PropCase.GetItem("InfilledWeight").GetKG(ref Result.Weight);
            PropCase.GetItem("InfillVol").GetM2(ref Result.InVol);
            PropCase.GetItem("SetBack").GetMM(ref Result.SetBack);
            PropCase.GetItem("Cost").GetDec(ref Result.Cost);
            PropCase.GetItem("SetBackAngle").GetDeg(ref Result.SetBackAngle);
            PropCase.GetItem("Mass").GetKG(ref Result.Mass);
            PropCase.GetItem("Density").GetKGPM3(ref Result.Density);
            // Color was also stored as a decimal and is rounded back the same way.
            Result.Color = (int)System.Math.Round(PropCase.GetItem("Color").GetDec());
            PropCase.GetItem("I_Width").GetIN(ref Result.I_Width);
            PropCase.GetItem("I_Height").GetIN(ref Result.I_Height);
            PropCase.GetItem("I_Length").GetIN(ref Result.I_Length);
            PropCase.GetItem("Width").GetMM(ref Result.Width);
            PropCase.GetItem("Height").GetMM(ref Result.Height);
            PropCase.GetItem("Length").GetMM(ref Result.Length);

            TUCase ProfileCase = aCase.GetCase("Profile");
            // Points are fetched by the names "0" up to CCount minus one, matching how GetUnitCase
            // named them. A case with no children adds nothing to the list.
            for (int i = 0; i < ProfileCase.CCount; i++)
            {
                TUCase PointCase = ProfileCase.GetCase(i.ToString());
                ElvaTec.Point NewPoint = new ElvaTec.Point(PointCase.GetItem("X").GetInt(), PointCase.GetItem("Y").GetInt());
                Result.outline.Add(NewPoint);
            }

            TUCase HoleCase = aCase.GetCase("Hole");
            for (int i = 0; i < HoleCase.CCount; i++)
            {
                TUCase PointCase = HoleCase.GetCase(i.ToString());
                ElvaTec.Point NewPoint = new ElvaTec.Point(PointCase.GetItem("X").GetInt(), PointCase.GetItem("Y").GetInt());
                Result.hole.Add(NewPoint);
            }

            TUCase GridCase = aCase.GetCase("Grid");
            for (int i = 0; i < GridCase.CCount; i++)
            {
                TUCase PointCase = GridCase.GetCase(i.ToString());
                ElvaTec.Point NewPoint = new ElvaTec.Point(PointCase.GetItem("X").GetInt(), PointCase.GetItem("Y").GetInt());
                Result.grid.Add(NewPoint);
            }

            Result.ShearP = SetFormulaCase(aCase.GetCase("Shear Peak"));
            Result.ShearD = SetFormulaCase(aCase.GetCase("Shear Disp"));

            return Result;
        }

        /// <summary>
        /// Stores the group's four roles (Full, Half, Cap, Fnd) only as unit IDs, not as nested
        /// unit cases. The units themselves are written under the wall system's Units case.
        /// </summary>
        public static TUCase GetUnitGroupCase(ZensaLia.UnitGroup aGroup)
        {
            TUCase Result = new TUCase();

            Result.Name = aGroup.Name;
            Result.AddItem("Desc").SetStr(aGroup.Desc);
            Result.AddItem("ID").SetInt(aGroup.ID);
            Result.AddItem("Full").SetInt(aGroup.Full.ID);
            Result.AddItem("Half").SetInt(aGroup.Half.ID);
            Result.AddItem("Cap").SetInt(aGroup.Cap.ID);
            Result.AddItem("Fnd").SetInt(aGroup.Fnd.ID);

            return Result;
        }

        /// <summary>
        /// Rebuilds a group by resolving each stored ID against uList, which must already hold the
        /// rebuilt units. First throws if no unit in uList has the ID, and takes the earliest match
        /// when several units share it.
        /// </summary>
        public static ZensaLia.UnitGroup SetUnitGroupCase(TUCase aCase, ZensaLia.UnitList uList)
        {
            ZensaLia.UnitGroup Result = new ZensaLia.UnitGroup();

            Result.Name = aCase.Name;
            aCase.GetItem("Desc").GetStr(ref Result.Desc);
            aCase.GetItem("ID").GetInt(ref Result.ID);
            Result.Full = uList.Where(x => (x.ID == aCase.GetItem("Full").GetInt())).First();
            Result.Half = uList.Where(x => (x.ID == aCase.GetItem("Half").GetInt())).First();
            Result.Cap = uList.Where(x => (x.ID == aCase.GetItem("Cap").GetInt())).First();
            Result.Fnd = uList.Where(x => (x.ID == aCase.GetItem("Fnd").GetInt())).First();

            // Full and Cap are always added, while Half and Fnd are added only when their ID
            // differs from Full's. Example: Full 3, Half 3, Cap 5, Fnd 7 adds units 3, 5 and 7, so
            // a half unit that is also the full unit is listed once. Duplicates are checked only
            // against Full.
            Result.Add(Result.Full);
            Result.Add(Result.Cap);
            if (Result.Half.ID != Result.Full.ID)
                Result.Add(Result.Half);
            if (Result.Fnd.ID != Result.Full.ID)
                Result.Add(Result.Fnd);

            return Result;
        }

        /// <summary>
        /// Writes a formula as a FormulaType flag, a DataID item and a Data case. The Data case has
        /// one indexed child case per entry, holding its grid and unit IDs, the three yint values,
        /// the two m values and BS.
        /// </summary>
        public static TUCase GetFormulaCase(ElvaTec.Formula aFormula)
        {
            TUCase Result = new TUCase();

            // The UnitUnit flag is stored as 1 for true and 0 for false.
            Result.AddItem("FormulaType").SetInt(aFormula.UnitUnit ? 1 : 0);
            Result.AddItem("DataID").SetInt(aFormula.EntryId);

            TUCase DataCase = Result.AddCase("Data");

            for (int i = 0; i < aFormula.Count; i++)
            {
                TUCase EntryCase = DataCase.AddCase(i.ToString());

                EntryCase.AddItem("GridID").SetInt(aFormula[i].GridID);
                EntryCase.AddItem("UnitID").SetInt(aFormula[i].UnitID);
                EntryCase.AddItem("yint1").SetKNPM(aFormula[i].yInt1);
                EntryCase.AddItem("yint2").SetKNPM(aFormula[i].yInt2);
                EntryCase.AddItem("yint3").SetKNPM(aFormula[i].yInt3);
                EntryCase.AddItem("m1").SetDeg(aFormula[i].m1);
                EntryCase.AddItem("m2").SetDeg(aFormula[i].m2);
                EntryCase.AddItem("BS").SetStr(aFormula[i].BS);
            }

            return Result;
        }

        public static ElvaTec.Formula SetFormulaCase(TUCase aCase)
        {
            ElvaTec.Formula Result = new ElvaTec.Formula();

            // Only a stored 1 gives true; 0 or any other number gives false.
            Result.UnitUnit = (aCase.GetItem("FormulaType").GetInt() == 1);
            aCase.GetItem("DataID").GetInt(ref Result.EntryId);

            TUCase DataCase = aCase.GetCase("Data");
            // Entries are read by index name and appended one by one, so the rebuilt formula keeps
            // the order in which they were written.
            for (int i = 0; i < DataCase.CCount; i++)
            {
                TUCase EntryCase = DataCase.GetCase(i.ToString());
                ElvaTec.FormulaEntry CurrentEntry = new ElvaTec.FormulaEntry();

                EntryCase.GetItem("GridID").GetInt(ref CurrentEntry.GridID);
                EntryCase.GetItem("UnitID").GetInt(ref CurrentEntry.UnitID);
                EntryCase.GetItem("yint1").GetKNPM(ref CurrentEntry.yInt1);
                EntryCase.GetItem("yint2").GetKNPM(ref CurrentEntry.yInt2);
                EntryCase.GetItem("yint3").GetKNPM(ref CurrentEntry.yInt3);
                EntryCase.GetItem("m1").GetDeg(ref CurrentEntry.m1);
                EntryCase.GetItem("m2").GetDeg(ref CurrentEntry.m2);
                EntryCase.GetItem("BS").GetStr(ref CurrentEntry.BS);

                Result.Add(CurrentEntry);
            }

            return Result;
        }

        /// <summary>
        /// Writes a grid with ID and Desc items, a Properties case, a Factors case and four named
        /// formula cases.
        /// </summary>
        public static TUCase GetGridCase(ZensaLia.Grid aGrid)
        {
            TUCase Result = new TUCase();

            Result.Name = aGrid.Name;
            Result.AddItem("ID").SetInt(aGrid.ID);
            Result.AddItem("Desc").SetStr(aGrid.Desc);

            TUCase PropCase = Result.AddCase("Properties");

            PropCase.NewItem("TB").SetKNPM(aGrid.TB);
            PropCase.NewItem("Cost").SetDec(aGrid.Cost);
            PropCase.NewItem("FTConnInclWallMass").SetBool(aGrid.TConnInclMass);
            PropCase.NewItem("FCalculationEngines").SetStr(aGrid.Calcs);
            // Cost is written twice, under Cost and under FCost. FSystem, FServiceID and FConnID
            // get fixed values ("" and -1) rather than grid data, and SetGridCase does not read
            // them back.
            PropCase.NewItem("FCost").SetDec(aGrid.Cost);
            PropCase.NewItem("FSystem").SetStr("");
            PropCase.NewItem("FServiceID").SetInt(-1);
            PropCase.NewItem("FConnID").SetInt(-1);
            PropCase.NewItem("FRollIndex").SetInt(aGrid.Rollindex);
            PropCase.NewItem("Enabled").SetBool(aGrid.Enabled);

            TUCase FactCase = Result.AddCase("Factors");
            for (int i = 0; i < aGrid.Factors.Count; i++)
            {
                // Each factor becomes an item named after the factor and holding its value; only
                // Name and Value are kept.
                FactCase.NewItem(aGrid.Factors[i].Name).SetDec(aGrid.Factors[i].Value);
            }

            Result.AddCase(GetFormulaCase(aGrid.ConnU)).Name = "ConnData";
            Result.AddCase(GetFormulaCase(aGrid.ConnS)).Name = "ServiceData";
            // The grid's peak formula is named ShearPeak with no space, but the displacement one
            // keeps "Shear Disp". SetGridCase uses the same spellings, which differ from the
            // unit's "Shear Peak".
            Result.AddCase(GetFormulaCase(aGrid.ShearP)).Name = "ShearPeak";
            Result.AddCase(GetFormulaCase(aGrid.ShearD)).Name = "Shear Disp";

            return Result;
        }

        public static ZensaLia.Grid SetGridCase(TUCase aCase)
        {
            ZensaLia.Grid Result = new ZensaLia.Grid();

            Result.Name = aCase.Name;
            aCase.GetItem("ID").GetInt(ref Result.ID);
            aCase.GetItem("Desc").GetStr(ref Result.Desc);

            TUCase PropCase = aCase.GetCase("Properties");

            PropCase.GetItem("TB").GetKNPM(ref Result.TB);
            PropCase.GetItem("Cost").GetDec(ref Result.Cost);
            PropCase.GetItem("FTConnInclWallMass").GetBool(ref Result.TConnInclMass);
            PropCase.GetItem("FCalculationEngines").GetStr(ref Result.Calcs);
            // FCost is read after Cost into the same field, so FCost's value is the one kept.
            PropCase.GetItem("FCost").GetDec(ref Result.Cost);
            PropCase.GetItem("FRollIndex").GetInt(ref Result.Rollindex);
            PropCase.GetItem("Enabled").GetBool(ref Result.Enabled);

            TUCase FactCase = aCase.GetCase("Factors");

            // Each factor was stored as an item named after it, holding its value; Min and Max are
            // not stored and come back as 0.
            foreach (TUItem FactItem in FactCase.Items)
            {
                Result.Factors.Add(new ElvaTec.Factor(FactItem.Name, 0, FactItem.GetDec(), 0));
            }

            Result.ConnU = SetFormulaCase(aCase.GetCase("ConnData"));
            Result.ConnS = SetFormulaCase(aCase.GetCase("ServiceData"));
            Result.ShearP = SetFormulaCase(aCase.GetCase("ShearPeak"));
            Result.ShearD = SetFormulaCase(aCase.GetCase("Shear Disp"));

            return Result;
        }

        /// <summary>
        /// Writes a grid group and nests a full grid case for each of its grids, each case named
        /// after its grid.
        /// </summary>
        public static TUCase GetGridGroupCase(ZensaLia.GridGroup aGridGroup)
        {
            TUCase Result = new TUCase();

            Result.Name = aGridGroup.Name;
            Result.AddItem("Desc").SetStr(aGridGroup.Desc);
            Result.AddItem("ID").SetInt(aGridGroup.ID);

            TUCase GridCase = Result.AddCase("Grids");
            for (int i = 0; i < aGridGroup.GridList.Count; i++)
            {
                GridCase.AddCase(GetGridCase(aGridGroup.GridList[i]));
            }

            return Result;
        }

        /// <summary>
        /// Rebuilds a grid group. Grids are read by child position through Cases[i] rather than by
        /// name, so they come back in child order, and each grid's name comes from its child case's
        /// own name.
        /// </summary>
        public static ZensaLia.GridGroup SetGridGroupCase(TUCase aCase)
        {
            ZensaLia.GridGroup Result = new ZensaLia.GridGroup();

            Result.Name = aCase.Name;
            aCase.GetItem("Desc").GetStr(ref Result.Desc);
            aCase.GetItem("ID").GetInt(ref Result.ID);

            TUCase GridCase = aCase.GetCase("Grids");
            for (int i = 0; i < GridCase.CCount; i++)
            {
                Result.GridList.Add(SetGridCase(GridCase.Cases[i]));
            }

            return Result;
        }

        /// <summary>
        /// Writes a grid manufacturer, with its grid groups nested under Groups, each one built by
        /// GetGridGroupCase.
        /// </summary>
        public static TUCase GetGridMftCase(ZensaLia.GridMft aGridMft)
        {
            TUCase Result = new TUCase();

            Result.Name = aGridMft.Name;
            Result.AddItem("Desc").SetStr(aGridMft.Desc);
            Result.AddItem("ID").SetInt(aGridMft.ID);

            TUCase GridGroupCase = Result.AddCase("Groups");
            for (int i = 0; i < aGridMft.GridGroups.Count; i++)
            {
                GridGroupCase.AddCase(GetGridGroupCase(aGridMft.GridGroups[i]));
            }

            return Result;
        }

        /// <summary>
        /// Mirrors GetGridMftCase, rebuilding each grid group from its child case by position.
        /// </summary>
        public static ZensaLia.GridMft SetGridMftCase(TUCase aCase)
        {
            ZensaLia.GridMft Result = new ZensaLia.GridMft();

            Result.Name = aCase.Name;
            aCase.GetItem("Desc").GetStr(ref Result.Desc);
            aCase.GetItem("ID").GetInt(ref Result.ID);

            TUCase GridGroupCase = aCase.GetCase("Groups");
            for (int i = 0; i < GridGroupCase.CCount; i++)
            {
                Result.GridGroups.Add(SetGridGroupCase(GridGroupCase.Cases[i]));
            }

            return Result;
        }

        /// <summary>
        /// Top of the conversion: writes the wall system's own items, then the Units, Groups and
        /// MeshMfts cases. Each of these holds one child case per list entry, built by the matching
        /// Get method.
        /// </summary>
        public static TUCase GetWallSystemCase(ZensaLia.WallSystem aWallSystem)
        {
            TUCase Result = new TUCase();

            Result.Name = aWallSystem.Name;
            Result.AddItem("Desc").SetStr(aWallSystem.Desc);
            Result.AddItem("ID").SetInt(aWallSystem.ID);
            Result.NewItem("CalcPluginName").SetStr(aWallSystem.CalcPluginName);
            Result.NewItem("DiagPluginName").SetStr(aWallSystem.DiagPluginName);
            Result.NewItem("IconName").SetStr(aWallSystem.IconName);
            Result.NewItem("VS").SetDec(aWallSystem.VS);


            TUCase UnitCase = Result.AddCase("Units");
            for (int i = 0; i < aWallSystem.UnitList.Count; i++)
            {
                UnitCase.AddCase(GetUnitCase(aWallSystem.UnitList[i]));
            }

            TUCase GroupCase = Result.AddCase("Groups");
            for (int i = 0; i < aWallSystem.UnitGroups.Count; i++)
            {
                GroupCase.AddCase(GetUnitGroupCase(aWallSystem.UnitGroups[i]));
            }

            TUCase MeshMftCase = Result.AddCase("MeshMfts");
            for (int i = 0; i < aWallSystem.GridMfts.Count; i++)
            {
                MeshMftCase.AddCase(GetGridMftCase(aWallSystem.GridMfts[i]));
            }

            return Result;
        }

        /// <summary>
        /// Rebuilds a wall system from a case written by GetWallSystemCase.
        /// </summary>
        public static ZensaLia.WallSystem SetWallSystemCase(TUCase aCase)
        {
            ZensaLia.WallSystem Result = new ZensaLia.WallSystem();

            Result.Name = aCase.Name;
            aCase.GetItem("Desc").GetStr(ref Result.Desc);
            aCase.GetItem("ID").GetInt(ref Result.ID);
            aCase.GetItem("CalcPluginName").GetStr(ref Result.CalcPluginName);
            aCase.GetItem("DiagPluginName").GetStr(ref Result.DiagPluginName);
            aCase.GetItem("IconName").GetStr(ref Result.IconName);
            aCase.GetItem("VS").GetDec(ref Result.VS);


            // Units must be rebuilt before groups because SetUnitGroupCase resolves each group's
            // member IDs against Result.UnitList. If this loop ran after the group loop, the
            // lookups would find no units to match.
            TUCase UnitCase = aCase.GetCase("Units");
            for (int i = 0; i < UnitCase.CCount; i++)
            {
                Result.UnitList.Add(SetUnitCase(UnitCase.Cases[i]));
            }

            TUCase GroupCase = aCase.GetCase("Groups");
            for (int i = 0; i < GroupCase.CCount; i++)
            {
                Result.UnitGroups.Add(SetUnitGroupCase(GroupCase.Cases[i], Result.UnitList));
            }

            TUCase MeshMftCase = aCase.GetCase("MeshMfts");
            for (int i = 0; i < MeshMftCase.CCount; i++)
            {
                Result.GridMfts.Add(SetGridMftCase(MeshMftCase.Cases[i]));
            }

            return Result;
        }
    }
}
