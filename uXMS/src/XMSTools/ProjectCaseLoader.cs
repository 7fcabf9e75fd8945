/*
 * Converts a wall project to and from a tree of named TUCase nodes, so the project can be written
 * out and rebuilt later. Each Get method walks a live object and writes its fields as typed items
 * (millimetres, degrees, kPa and so on) under named child cases. Each Set method builds a fresh
 * object and reads those same names back. The project case holds one child case per panel, and
 * each panel case holds one per panel unit. Loading has to follow a fixed order, because panels
 * and units resolve their unit, grid and mesh references against lists on the wall system and grid
 * group, which are rebuilt first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ZensaLia;
using ElvaTec;
using Panel = ZensaLia.Panel;

namespace XMSTools
{
    /// <summary>
    /// Has only static members and holds no state; every call builds or reads its own case tree.
    /// </summary>
    public class ProjectCaseLoader
    {
        #region -- Project Get/Set --

        /// <summary>
        /// Stores a flag as a number: true becomes -1 and false becomes 0. The flags in
        /// GetPanelUnitCase that go through here are only written, and SetPanelUnitCase does not
        /// read them back.
        /// </summary>
        private static double BoolToDec(bool abool)
        {
            return abool ? -1 : 0;
        }

        #region -- PanelUnit --

        /// <summary>
        /// Builds one unit's case with three children: "Properties" holds the values, while "Block"
        /// and "Grid" hold only the IDs of the wall unit and grid used. SetPanelUnitCase later
        /// resolves those IDs against lists, so the IDs must match entries in the lists given on
        /// load.
        /// </summary>
        public static TUCase GetPanelUnitCase(PanelUnit aPanelUnit)
        {
            TUCase aCase = new TUCase();

            {
                TUCase vCase = aCase.AddCase("Properties");
                vCase.NewItem("RftLength").SetMM(aPanelUnit.GridLength);
                vCase.NewItem("RftPresent").SetBool(aPanelUnit.GridPresent);
                vCase.NewItem("RftElevation").SetMM(aPanelUnit.RftHeight);
                // RftIsTop and IsTopGrid get the same value from IsTopGrid(), each stored as -1 or
                // 0 by BoolToDec.
                vCase.NewItem("RftIsTop").SetDec(BoolToDec(aPanelUnit.IsTopGrid()));

                vCase.NewItem("IsTopGrid").SetDec(BoolToDec(aPanelUnit.IsTopGrid()));
                vCase.NewItem("IsBotGrid").SetDec(BoolToDec(aPanelUnit.IsBotGrid()));
                vCase.NewItem("IsTopUnit").SetDec(BoolToDec(aPanelUnit.IsTopUnit()));
                vCase.NewItem("IsBotUnit").SetDec(BoolToDec(aPanelUnit.IsBotUnit()));

                // GridPos() runs while GetPanelCase has the unit's NCMA object in caching mode, so
                // it reads that pass's cached state.
                vCase.NewItem("GridPos").SetDec(aPanelUnit.CalculatedNCMA.GridPos());
            }

            {
                // Only the ID is kept, not the unit itself; the loader looks the unit up again by
                // this number.
                TUCase eCase = aCase.AddCase("Block");
                eCase.AddItem("ID").SetInt(aPanelUnit.WallUnit.ID);
            }
            {
                TUCase eCase = aCase.AddCase("Grid");
                eCase.AddItem("ID").SetInt(aPanelUnit.Grid.ID);
            }

            return aCase;
        }

        /// <summary>
        /// Rebuilds a unit for aPanel, reading back only RftLength, RftPresent and the two IDs. The
        /// other flags and GridPos are left to the PanelUnit object. uList and gList must be the
        /// lists that held the saved IDs.
        /// </summary>
        public static PanelUnit SetPanelUnitCase(TUCase aCase, UnitList uList, GridList gList, Panel aPanel)
        {
            PanelUnit aPanelUnit = new PanelUnit(aPanel);

            {
                TUCase vCase = aCase.GetCase("Properties");

                // Property
                vCase.GetItem("RftLength").GetMM(ref aPanelUnit.GridLength);
                vCase.GetItem("RftPresent").GetBool(ref aPanelUnit.GridPresent);
            }
            
            // The WallUnit setter reads the unit's ID, so a block ID missing from uList throws
            // here and ends the load, as a missing grid does below.
            aPanelUnit.WallUnit = uList.Where(x => x.ID == aCase.GetCase("Block").GetItem("ID").GetInt()).FirstOrDefault();
            // First() throws InvalidOperationException when no grid in gList has the saved ID. The
            // exception then passes up through SetPanelCase to the catch in SetProjectCase.
            aPanelUnit.Grid = gList.Where(x => x.ID == aCase.GetCase("Grid").GetItem("ID").GetInt()).First();

            return aPanelUnit;
        }
        #endregion

        #region -- Panel --
        /// <summary>
        /// Writes one panel as five child cases: Properties, Loads, Gravity, Units and Pad.
        /// SetPanelCase reads back the same names.
        /// </summary>
        public static TUCase GetPanelCase(ZensaLia.Panel aPanel)
        {
            TUCase aCase = new TUCase();

            {
                TUCase vCase = aCase.AddCase("Properties");

                // Property

                vCase.NewItem("Name").SetStr("Panel");
                // Several items in this block are written but not read back by SetPanelCase: Name,
                // PanelOffset, SoilAbove, BrokenSlope, BaseLength, the six soil min/max values,
                // PadRftHeight and the two setback values.
                vCase.NewItem("PanelHeight").SetMM(aPanel.Height);
                vCase.NewItem("PanelOffset").SetMM(aPanel.PanelOffset);
                vCase.NewItem("PanelLength").SetMM(aPanel.Length);
                vCase.NewItem("PanelType").SetInt((int)aPanel.PanelType);
                vCase.NewItem("FootingDepth").SetMM(aPanel.FootingDepth);

                vCase.NewItem("BaseOffset").SetMM(aPanel.BaseOffset);
                vCase.NewItem("ToeOffset").SetMM(aPanel.ToeOffset);
                vCase.NewItem("ToeSlope").SetDeg(aPanel.ToeSlope);
                vCase.NewItem("SoilAngle").SetDeg(aPanel.SoilAngle);

                // The span from the lowest middle soil level to the highest top soil level. For
                // example, UpperSoilHeight1.MinValue 1200 and UpperSoilHeight2.MaxValue 3000 give
                // 1800.
                vCase.NewItem("SoilAbove").SetMM(aPanel.UpperSoilHeight2.MaxValue - aPanel.UpperSoilHeight1.MinValue);
                vCase.NewItem("BrokenSlope").SetStr(aPanel.BrokenSlope);

                vCase.NewItem("SoilBreak").SetMM(aPanel.SoilBreak);
                vCase.NewItem("SoilOffset").SetMM(aPanel.SoilOffset);

                vCase.NewItem("BaseLength").SetMM(aPanel.GetBaseLength());

                vCase.NewItem("LowSoilMin").SetMM(aPanel.LowerSoilHeight.MinValue);
                vCase.NewItem("LowSoilMax").SetMM(aPanel.LowerSoilHeight.MaxValue);
                vCase.NewItem("MidSoilMin").SetMM(aPanel.UpperSoilHeight1.MinValue);
                vCase.NewItem("MidSoilMax").SetMM(aPanel.UpperSoilHeight1.MaxValue);
                vCase.NewItem("TopSoilMin").SetMM(aPanel.UpperSoilHeight2.MinValue);
                vCase.NewItem("TopSoilMax").SetMM(aPanel.UpperSoilHeight2.MaxValue);

                // The pad reinforcement values here are written again in the Pad case below. On
                // load the Pad case is read last, so its values are the ones that stick.
                vCase.NewItem("PanelGroup").SetInt(aPanel.PanelGroup);
                vCase.NewItem("PadRftLocked").SetBool(aPanel.PadRftLocked);

                // The stored minimum: the getter adds the toe slope's depth, which a reload would
                // add again.
                vCase.NewItem("MinFootingDepth").SetMM(aPanel._MinFootingDepth);
                vCase.NewItem("FootRatio").SetDec(aPanel.FootRatio);
                vCase.NewItem("MinRftLength").SetMM(aPanel.MinGridLength);

                vCase.NewItem("UnlockFoot").SetBool(aPanel.UnlockFoot);
                vCase.NewItem("UnlockGridLength").SetBool(aPanel.UnlockGridLength);
                vCase.NewItem("Saturated").SetBool(aPanel.Saturated);

                vCase.NewItem("PadRftLength").SetMM(aPanel.PadRftLength);
                vCase.NewItem("PadRftHeight").SetMM(aPanel.PadRftHeight);
                vCase.NewItem("PadRftPresent").SetBool(aPanel.PadRftPresent);

                // The panel's group is saved by ID. SetPanelCase looks it up again in the
                // project's UnitGroups, so that list must be loaded first.
                vCase.NewItem("UnitGroup").SetInt(aPanel.WallingGroup.ID);
                vCase.NewItem("SetbackAng").SetDeg(aPanel.WallingGroup.Full.SetBackAngle);
                vCase.NewItem("SetbackDist").SetMM(aPanel.WallingGroup.Full.SetBack);

            }
            {
                // Holds the area loads and two nested line-load cases, each written with the same
                // five item names.
                TUCase vCase = aCase.AddCase("Loads");

                vCase.NewItem("LiveLoad").SetKPa(aPanel.LiveLoad);
                vCase.NewItem("LiveDist").SetMM(aPanel.LiveDist);
                vCase.NewItem("DeadLoad").SetKPa(aPanel.DeadLoad);
                vCase.NewItem("DeadDist").SetMM(aPanel.DeadDist);

                vCase.NewItem("LLHorzOffset").SetMM(aPanel.LLHorzOffset);
                vCase.NewItem("LLHorzLoad").SetKPa(aPanel.LLHorzLoad);
                vCase.NewItem("LLHorzWidth").SetMM(aPanel.LLHorzWidth);
                vCase.NewItem("LLHorzEccentricity").SetMM(aPanel.LLHorzEccentricity);

                vCase.NewItem("LLVertOffset").SetMM(aPanel.LLVertOffset);
                vCase.NewItem("LLVertLoad").SetKPa(aPanel.LLVertLoad);
                vCase.NewItem("LLVertWidth").SetMM(aPanel.LLVertWidth);
                vCase.NewItem("LLVertEccentricity").SetMM(aPanel.LLVertEccentricity);

                vCase.NewItem("PLoad").SetKPa(aPanel.PLoad);
                vCase.NewItem("PDist").SetMM(aPanel.PDist);

                TUCase hCase = vCase.AddCase("HorzLineLoad");
                {
                    // Convert.ToInt32 turns the bool into 1 or 0. On load any non-zero LoadType
                    // counts as true.
                    hCase.NewItem("LoadType").SetInt(Convert.ToInt32(aPanel.HorzLineLoad.VertLoad));
                    hCase.NewItem("Offset").SetMM(aPanel.HorzLineLoad.Offset);
                    hCase.NewItem("Load").SetKPa(aPanel.HorzLineLoad.Load);
                    hCase.NewItem("Width").SetMM(aPanel.HorzLineLoad.Width);
                    hCase.NewItem("Eccentricity").SetMM(aPanel.HorzLineLoad.Eccentricity);
                }
                TUCase vvCase = vCase.AddCase("VertLineLoad");
                {
                    vvCase.NewItem("LoadType").SetInt(Convert.ToInt32(aPanel.VertLineLoad.VertLoad));
                    vvCase.NewItem("Offset").SetMM(aPanel.VertLineLoad.Offset);
                    vvCase.NewItem("Load").SetKPa(aPanel.VertLineLoad.Load);
                    vvCase.NewItem("Width").SetMM(aPanel.VertLineLoad.Width);
                    vvCase.NewItem("Eccentricity").SetMM(aPanel.VertLineLoad.Eccentricity);
                }

            }
            {
                // GravityType is an enum saved as a decimal number, not with SetInt as PanelType
                // is. The load side rounds it back to an integer.
                TUCase vCase = aCase.AddCase("Gravity");

                vCase.NewItem("GravityPanel").SetBool(aPanel.GravityPanel);
                vCase.NewItem("GravityType").SetDec((int)aPanel.GravityType);
                vCase.NewItem("GridRatio").SetDec(aPanel.GridRatio);
                vCase.NewItem("NFDensity").SetKGPM3(aPanel.NFDensity);
                vCase.NewItem("NFWidth").SetMM(aPanel.NFWidth);

            }
            {
                // Turns on caching in every unit's NCMA object and resets AcnVal to -1 before any
                // unit is written. This way the GridPos reads in GetPanelUnitCase share a fresh
                // cache instead of a value left over from earlier.
                for (int i = 0; i < aPanel.Units.Count; i++)
                {
                    aPanel.Units[i].CalculatedNCMA.cacheAcn = true;
                    aPanel.Units[i].CalculatedNCMA.AcnVal = -1;
                }
                // Unit cases are added in the same order as aPanel.Units. SetPanelCase adds them
                // back by index, so the order is kept.
                TUCase vCase = aCase.AddCase("Units");
                for (int i = 0; i < aPanel.Units.Count; i++)
                {
                    vCase.AddCase(GetPanelUnitCase(aPanel.Units[i]));
                }
                for (int i = 0; i < aPanel.Units.Count; i++)
                {
                    // Caching is turned off and AcnVal reset again, so no value cached during the
                    // save stays behind for later calculations.
                    aPanel.Units[i].CalculatedNCMA.cacheAcn = false;
                    aPanel.Units[i].CalculatedNCMA.AcnVal = -1;
                }
            }
            {
                // The two formula cases are added as children and then renamed. SetPanelCase reads
                // neither of them, or PadRftHeight, and resolves only the mesh by its ID.
                TUCase vCase = aCase.AddCase("Pad");
                vCase.AddCase(XMSHelpers.GetFormulaCase(aPanel.PadRftMesh.ConnU)).Name = "PadRftConnStr";
                vCase.AddCase(XMSHelpers.GetFormulaCase(aPanel.PadRftMesh.ConnS)).Name = "PadRftServiceStr";
                vCase.AddItem("PadRftPresent").SetBool(aPanel.PadRftPresent);
                vCase.AddItem("PadRftLength").SetMM(aPanel.PadRftLength);
                vCase.AddItem("PadRftHeight").SetMM(aPanel.PadRftHeight);
                vCase.AddItem("PadRftMesh").SetInt(aPanel.PadRftMesh.ID);
            }

            return aCase;
        }
        /// <summary>
        /// Builds a new Panel for aProject from a case written by GetPanelCase. uList and gList are
        /// where the unit, grid and pad mesh IDs are resolved. A missing case or item, or an
        /// unknown ID, throws here with no catch; the caller's handler deals with it.
        /// </summary>
        public static Panel SetPanelCase(TUCase aCase, Project aProject, UnitList uList, GridList gList)
        {
            Panel aPanel = new Panel(aProject);

            {
                TUCase vCase = aCase.GetCase("Properties");

                // Property

                vCase.GetItem("PanelHeight").GetMM(ref aPanel.Height);
                // Cases without a UnitGroup item fall back to the first group in the wall system.
                // This assumes UnitGroups has at least one entry.
                if (vCase.ItemExists("UnitGroup"))
                    aPanel.WallingGroup = aProject.WallSystem.UnitGroups.FindById(vCase.GetItem("UnitGroup").GetInt());
                else
                    aPanel.WallingGroup = aProject.WallSystem.UnitGroups[0];

                vCase.GetItem("PanelLength").GetMM(ref aPanel.Length);
                aPanel.PanelType = (PanelType)vCase.GetItem("PanelType").GetInt();
                vCase.GetItem("FootingDepth").GetMM(ref aPanel.FootingDepth);

                vCase.GetItem("BaseOffset").GetMM(ref aPanel.BaseOffset);
                vCase.GetItem("ToeOffset").GetMM(ref aPanel.ToeOffset);
                vCase.GetItem("ToeSlope").GetDeg(ref aPanel.ToeSlope);
                vCase.GetItem("SoilAngle").GetDeg(ref aPanel.SoilAngle);

                vCase.GetItem("SoilBreak").GetMM(ref aPanel.SoilBreak);
                vCase.GetItem("SoilOffset").GetMM(ref aPanel.SoilOffset);

                vCase.GetItem("PanelGroup").GetInt(ref aPanel.PanelGroup);

                vCase.GetItem("PadRftLocked").GetBool(ref aPanel.PadRftLocked);

                // Assigned through the properties, not by reference like most fields, so any
                // setter logic runs during the load.
                aPanel.MinFootingDepth = vCase.GetItem("MinFootingDepth").GetMM();
                vCase.GetItem("FootRatio").GetDec(ref aPanel.FootRatio);
                aPanel.MinGridLength = vCase.GetItem("MinRftLength").GetMM();

                vCase.GetItem("UnlockFoot").GetBool(ref aPanel.UnlockFoot);
                vCase.GetItem("UnlockGridLength").GetBool(ref aPanel.UnlockGridLength);
                vCase.GetItem("Saturated").GetBool(ref aPanel.Saturated);

                // These pad values can be replaced by the Pad case read at the end of this method.
                vCase.GetItem("PadRftLength").GetMM(ref aPanel.PadRftLength);
                vCase.GetItem("PadRftPresent").GetBool(ref aPanel.PadRftPresent);

            }
            {
                // Reads the same item names, in the same nesting, that GetPanelCase wrote under
                // Loads.
                TUCase vCase = aCase.GetCase("Loads");

                vCase.GetItem("LiveLoad").GetKPa(ref aPanel.LiveLoad);
                vCase.GetItem("LiveDist").GetMM(ref aPanel.LiveDist);
                vCase.GetItem("DeadLoad").GetKPa(ref aPanel.DeadLoad);
                vCase.GetItem("DeadDist").GetMM(ref aPanel.DeadDist);

                vCase.GetItem("LLHorzOffset").GetMM(ref aPanel.LLHorzOffset);
                vCase.GetItem("LLHorzLoad").GetKPa(ref aPanel.LLHorzLoad);
                vCase.GetItem("LLHorzWidth").GetMM(ref aPanel.LLHorzWidth);
                vCase.GetItem("LLHorzEccentricity").GetMM(ref aPanel.LLHorzEccentricity);

                vCase.GetItem("LLVertOffset").GetMM(ref aPanel.LLVertOffset);
                vCase.GetItem("LLVertLoad").GetKPa(ref aPanel.LLVertLoad);
                vCase.GetItem("LLVertWidth").GetMM(ref aPanel.LLVertWidth);
                vCase.GetItem("LLVertEccentricity").GetMM(ref aPanel.LLVertEccentricity);

                vCase.GetItem("PLoad").GetKPa(ref aPanel.PLoad);
                vCase.GetItem("PDist").GetMM(ref aPanel.PDist);

                TUCase hCase = vCase.GetCase("HorzLineLoad");
                {
                    // Any non-zero stored LoadType gives true. For example, 1 becomes true and 0
                    // becomes false.
                    aPanel.HorzLineLoad.VertLoad = hCase.GetItem("LoadType").GetInt() != 0 ? true : false;
                    hCase.GetItem("Offset").GetMM(ref aPanel.HorzLineLoad.Offset);
                    hCase.GetItem("Load").GetKPa(ref aPanel.HorzLineLoad.Load);
                    hCase.GetItem("Width").GetMM(ref aPanel.HorzLineLoad.Width);
                    hCase.GetItem("Eccentricity").GetMM(ref aPanel.HorzLineLoad.Eccentricity);
                }
                TUCase vvCase = vCase.GetCase("VertLineLoad");
                {
                    aPanel.VertLineLoad.VertLoad = vvCase.GetItem("LoadType").GetInt() != 0 ? true : false;
                    vvCase.GetItem("Offset").GetMM(ref aPanel.VertLineLoad.Offset);
                    vvCase.GetItem("Load").GetKPa(ref aPanel.VertLineLoad.Load);
                    vvCase.GetItem("Width").GetMM(ref aPanel.VertLineLoad.Width);
                    vvCase.GetItem("Eccentricity").GetMM(ref aPanel.VertLineLoad.Eccentricity);
                }
            }
            {
                // GravityPanel uses the returning form of GetBool rather than a ref parameter.
                TUCase vCase = aCase.GetCase("Gravity");

                aPanel.GravityPanel = vCase.GetItem("GravityPanel").GetBool();
                // Rounds the stored decimal before the cast, so a value that reads back as 1.9999
                // still becomes enum value 2 instead of being cut down to 1.
                aPanel.GravityType = (GravityType)(int)Math.Round(vCase.GetItem("GravityType").GetDec());
                vCase.GetItem("GridRatio").GetDec(ref aPanel.GridRatio);
                vCase.GetItem("NFDensity").GetKGPM3(ref aPanel.NFDensity);
                vCase.GetItem("NFWidth").GetMM(ref aPanel.NFWidth);

            }
            {
                // This runs over the new panel's current Units before any saved units are added.
                // The loop after the adds is the one that covers every loaded unit.
                for (int i = 0; i < aPanel.Units.Count; i++)
                {
                    aPanel.Units[i].CalculatedNCMA.cacheAcn = true;
                    aPanel.Units[i].CalculatedNCMA.AcnVal = -1;
                }
                TUCase vCase = aCase.GetCase("Units");
                // Each child of Units is rebuilt in order and appended. The first failed grid
                // lookup aborts the whole panel.
                for (int i = 0; (i < vCase.CCount); i++)
                {
                    aPanel.Units.Add(SetPanelUnitCase(vCase.Cases[i], uList, gList, aPanel));
                }
                for (int i = 0; i < aPanel.Units.Count; i++)
                {
                    aPanel.Units[i].CalculatedNCMA.cacheAcn = false;
                    aPanel.Units[i].CalculatedNCMA.AcnVal = -1;
                }
            }
            {
                // Read last, so PadRftPresent and PadRftLength here replace the values read under
                // Properties.
                TUCase vCase = aCase.GetCase("Pad");
                vCase.GetItem("PadRftPresent").GetBool(ref aPanel.PadRftPresent);
                vCase.GetItem("PadRftLength").GetMM(ref aPanel.PadRftLength);
                // The pad mesh comes from the same gList used for the unit grids. First() throws
                // if the ID is not in that list.
                aPanel.PadRftMesh = gList.Where(x => x.ID == vCase.GetItem("PadRftMesh").GetInt()).First();
            }

            return aPanel;
        }
        #endregion

        /// <summary>
        /// Writes the whole project: description, analysis flags, units of measure, settings, soil
        /// data, the soil and wall profiles, the partial factors, the named load-factor and seismic
        /// cases, the wall system, and one case per panel. SetProjectCase reads most of these back,
        /// but not Wall Profile.
        /// </summary>
        public static TUCase GetProjectCase(Project aProject)
        {
            TUCase aCase = new TUCase();

            {
                // Desc, Analysis and UOM are reached with GetCase on the new root, while the later
                // blocks use AddCase.
                TUCase vCase = aCase.GetCase("Desc");

                vCase.NewItem("Description").SetStr(aProject.Description);
                vCase.NewItem("ProjectNo").SetStr(aProject.ProjectNo);
                vCase.NewItem("Client").SetStr(aProject.Client);
                vCase.NewItem("Location").SetStr(aProject.Location);
                vCase.NewItem("Owner").SetStr(aProject.Owner);
                vCase.NewItem("CreatedBy").SetStr(aProject.CreatedBy);
                // CreatedOn is stored as text from ToString(), and SetProjectCase reads it back
                // with GetStr.
                vCase.NewItem("CreatedOn").SetStr(aProject.CreatedOn.ToString());
                vCase.NewItem("RevisedBy").SetStr(aProject.RevisedBy);
                vCase.NewItem("RevisedOn").SetStr(aProject.RevisedOn);
                vCase.NewItem("RevisionNo").SetStr(aProject.RevisionNo);
                vCase.NewItem("Notes").SetStr(aProject.Notes);
                vCase.NewItem("TrueScale").SetBool(aProject.TrueScale);
                vCase.NewItem("LockbarCost").SetDec(aProject.LockBarCost);

                vCase.NewItem("BaseOffset").SetMM(aProject.BaseOffset);
                vCase.NewItem("MinRftLength").SetMM(aProject.MinRftLength);
                vCase.NewItem("ConformDesign").SetBool(aProject.ConformDesign);
                vCase.NewItem("SoilLevelAtPanel").SetBool(aProject.SoilLevelAtPanel);
                vCase.NewItem("UsePad").SetBool(aProject.UsePad);
                vCase.NewItem("Analysis").SetStr(aProject.SpreadsheetEngine);
                vCase.NewItem("RoundUp").SetBool(aProject.RoundUp);
                vCase.NewItem("AutoFoot").SetBool(aProject.AutoFoot);
                vCase.NewItem("DisableRatio").SetBool(aProject.DisableRatio);
                vCase.NewItem("WallingSystemID").SetInt(aProject.WallingSystemId);
                // RftMeshID and RftMeshMftID both hold GridMft.ID. SetProjectCase reads neither
                // from Desc; it uses the RftMeshMftID copy written on the root case further down.
                vCase.NewItem("RftMeshID").SetInt(aProject.GridMft.ID);
                // GridLengthAccuracy is rounded to a whole number before it is stored. For
                // example, 2.6 is saved as 3, so a fractional part does not survive a round trip.
                vCase.NewItem("GridLengthAccuracy").SetInt((int)Math.Round(aProject.GridLengthAccuracy));
                vCase.NewItem("ConnUncFtr").SetDec(aProject.ConnUncFtr);
                vCase.NewItem("VSpace").SetDec(aProject.VSpace);
                vCase.NewItem("RftMeshMftID").SetInt(aProject.GridMft.ID);
                vCase.NewItem("RftMeshGroupID").SetInt(aProject.GridGroup.ID);
                vCase.NewItem("UseCapUnit").SetBool(aProject.UseCapUnit);
                vCase.NewItem("PCSAbutment").SetDec(aProject.PCSAbutment);
                vCase.NewItem("PCSWall").SetDec(aProject.PCSWall);
                vCase.NewItem("CalcEngine").SetStr(aProject.CalcEngineName);

                // The three names are written for reading only; the load side resolves the wall
                // system, mesh maker and mesh group by other means.
                vCase.NewItem("ProdName").SetStr(aProject.WallSystem.Name);
                vCase.NewItem("MeshMftName").SetStr(aProject.GridMft.Name);
                vCase.NewItem("MeshGroupName").SetStr(aProject.GridGroup.Name);
                
            }

            {
                TUCase vCase = aCase.GetCase("Analysis");

                // Writes exactly the flags A1 to A18. First throws InvalidOperationException if
                // AnalysisList is missing any of these keys.
                for (int i = 1; i <= 18; i++)
                {
                    vCase.NewItem("A" + i.ToString()).SetBool(aProject.AnalysisList.First(x => x.Key == "A" + i.ToString()).Value);
                }
                
            }
            {
                TUCase vCase = aCase.GetCase("UOM");

                vCase.NewItem("DimUOM").SetInt(aProject.UOM.DimUOM);
                vCase.NewItem("DimDec").SetInt(aProject.UOM.DimDec);
                vCase.NewItem("MassUOM").SetInt(aProject.UOM.MassUOM);
                vCase.NewItem("MassDec").SetInt(aProject.UOM.MassDec);
                vCase.NewItem("UnitMassUOM").SetInt(aProject.UOM.UnitMassUOM);
                vCase.NewItem("UnitMassDec").SetInt(aProject.UOM.UnitMassDec);
                vCase.NewItem("LoadUOM").SetInt(aProject.UOM.LoadUOM);
                vCase.NewItem("LoadDec").SetInt(aProject.UOM.LoadDec);
                vCase.NewItem("AreaUOM").SetInt(aProject.UOM.AreaUOM);
                vCase.NewItem("AreaDec").SetInt(aProject.UOM.AreaDec);
                vCase.NewItem("VolUOM").SetInt(aProject.UOM.VolUOM);
                vCase.NewItem("VolDec").SetInt(aProject.UOM.VolDec);
                vCase.NewItem("ForceUOM").SetInt(aProject.UOM.ForceUOM);
                vCase.NewItem("ForceDec").SetInt(aProject.UOM.ForceDec);
                vCase.NewItem("PressureUOM").SetInt(aProject.UOM.PressureUOM);
                vCase.NewItem("PressureDec").SetInt(aProject.UOM.PressureDec);
                vCase.NewItem("AngleUOM").SetInt(aProject.UOM.AngleUOM);
                vCase.NewItem("AngleDec").SetInt(aProject.UOM.AngleDec);
                vCase.NewItem("TempUOM").SetInt(aProject.UOM.TempUOM);
                vCase.NewItem("TempDec").SetInt(aProject.UOM.TempDec);
                vCase.NewItem("DensityUOM").SetInt(aProject.UOM.DensityUOM);
                vCase.NewItem("DensityDec").SetInt(aProject.UOM.DensityDec);
            }
            {
                // UseCapUnit and UniformSoil are also written in Desc and Soil. On load these
                // copies are overwritten by the ones read later.
                TUCase vCase = aCase.AddCase("Settings");

                vCase.NewItem("UseCapUnit").SetBool(aProject.UseCapUnit);
                vCase.NewItem("UniformSoil").SetBool(aProject.Soil.UniformSoil);
                // IndexOf returns 0 only when the name starts with the literal. Those names get
                // 0.6001. Every other name, including one that has the literal later on, gets
                // 0.81001. This value is not read back by SetProjectCase.
                if (aProject.WallSystem.Name.IndexOf("Landmark") != 0)
                    vCase.NewItem("MaxVerticalSpacing").SetM(0.81001);
                else
                    vCase.NewItem("MaxVerticalSpacing").SetM(0.6001);
            }
            {
                // Soil layers are written as four child cases: Fnd, Pad, Rft and Rtn. Each holds a
                // description, angles, a unit weight and two factors. SetProjectCase reads them by
                // the same names.
                TUCase vCase = aCase.AddCase("Soil");

                vCase.NewItem("UniformSoil").SetBool(aProject.Soil.UniformSoil);
                {
                    TUCase soilCase = vCase.AddCase("Fnd");

                    soilCase.NewItem("FndDescription").SetStr(aProject.Soil.FndDesc);
                    soilCase.NewItem("FndFrictionAngle").SetDeg(aProject.Soil.FndFric);
                    soilCase.NewItem("FndUnitWeight").SetKNPM3(aProject.Soil.FndWgt);
                    soilCase.NewItem("FndMFULS").SetDec(aProject.Soil.FndMFULS);
                    soilCase.NewItem("FndMFSLS").SetDec(aProject.Soil.FndMFSLS);
                }
                {
                    TUCase soilCase = vCase.AddCase("Pad");

                    soilCase.NewItem("PadDescription").SetStr(aProject.Soil.PadDesc);
                    soilCase.NewItem("PadFrictionAngle").SetDeg(aProject.Soil.PadFric);
                    soilCase.NewItem("PadUnitWeight").SetKNPM3(aProject.Soil.PadWgt);
                    soilCase.NewItem("PadMFULS").SetDec(aProject.Soil.PadMFULS);
                    soilCase.NewItem("PadMFSLS").SetDec(aProject.Soil.PadMFSLS);
                }
                {
                    TUCase soilCase = vCase.AddCase("Rft");

                    soilCase.NewItem("RftFrictionAngle").SetDeg(aProject.Soil.RftFric);
                    soilCase.NewItem("RftInterfaceAngle").SetDeg(aProject.Soil.RftIntf);
                    soilCase.NewItem("RftUnitWeight").SetKNPM3(aProject.Soil.RftWgt);
                    soilCase.NewItem("RftDescription").SetStr(aProject.Soil.RftDesc);
                    soilCase.NewItem("RftMFULS").SetDec(aProject.Soil.RftMFULS);
                    soilCase.NewItem("RftMFSLS").SetDec(aProject.Soil.RftMFSLS);
                }
                {
                    TUCase soilCase = vCase.AddCase("Rtn");

                    soilCase.NewItem("RtnMFULS").SetDec(aProject.Soil.RtnMFULS);
                    soilCase.NewItem("RtnMFSLS").SetDec(aProject.Soil.RtnMFSLS);
                    soilCase.NewItem("RtnInterfaceAngle").SetDeg(aProject.Soil.RtnIntf);
                    soilCase.NewItem("RtnUnitWeight").SetKNPM3(aProject.Soil.RtnWgt);
                    soilCase.NewItem("RtnFrictionAngle").SetDeg(aProject.Soil.RtnFric);
                    soilCase.NewItem("RtnDescription").SetStr(aProject.Soil.RtnDesc);

                }
            }
            {
                // Each grade point becomes a child case named by its index: "0", "1" and so on.
                // The load side looks these up by those names, counting up to its child count.
                TUCase vCase = aCase.AddCase("Soil Profile");
                for (int r = 0; r < aProject.Soil.GradeLine.Count; r++)
                {
                    TUCase hCase = vCase.AddCase((r).ToString());
                    hCase.AddItem("Pos").SetMM(aProject.Soil.GradeLine[r].Pos);
                    hCase.AddItem("UpperLevel1").SetMM(aProject.Soil.GradeLine[r].Upper1);
                    hCase.AddItem("UpperLevel2").SetMM(aProject.Soil.GradeLine[r].Upper2);
                    hCase.AddItem("LowerLevel").SetMM(aProject.Soil.GradeLine[r].Lower);
                    hCase.AddItem("ToeSlope").SetMM(aProject.Soil.GradeLine[r].ToeSlope);
                    hCase.AddItem("ToeOffset").SetMM(aProject.Soil.GradeLine[r].ToeOffset);
                    hCase.AddItem("BackSlope").SetMM(aProject.Soil.GradeLine[r].BackSlope);
                    hCase.AddItem("LiveLoad").SetMM(aProject.Soil.GradeLine[r].LiveLoad);
                    hCase.AddItem("DeadLoad").SetMM(aProject.Soil.GradeLine[r].DeadLoad);
                    hCase.AddItem("LiveDist").SetMM(aProject.Soil.GradeLine[r].LiveDist);
                    hCase.AddItem("DeadDist").SetMM(aProject.Soil.GradeLine[r].DeadDist);

                }
            }
            {
                // A summary of each panel's length, base offset and height. SetProjectCase does
                // not read it; panels are rebuilt from the Panels case.
                TUCase vCase = aCase.AddCase("Wall Profile");
                for (int r = 0; r < aProject.Panels.Count; r++)
                {
                    TUCase hCase = vCase.AddCase((r).ToString());
                    hCase.AddItem("PanelLength").SetMM(aProject.Panels[r].Length);
                    hCase.AddItem("BaseOffset").SetMM(aProject.Panels[r].BaseOffset);
                    hCase.AddItem("PanelHeight").SetMM(aProject.Panels[r].Height);
                }
            }
            {
                // Each factor becomes a child case named after the factor. On load that name is
                // passed to the Factor constructor, so the names are part of the data.
                TUCase pfCase = aCase.AddCase("Partial Factors");
                for (int i = 0; i < aProject.PartialFactors.Count; i++)
                {
                    TUCase vCase = pfCase.NewCase(aProject.PartialFactors[i].Name);
                    vCase.NewItem("Val").SetDec(aProject.PartialFactors[i].Value);
                    vCase.NewItem("Min").SetDec(aProject.PartialFactors[i].Min);
                    vCase.NewItem("Max").SetDec(aProject.PartialFactors[i].Max);
                }
            }
            {
                // Each load-factor set is built by a helper and then renamed. SetProjectCase looks
                // each one up by this exact name.
                aCase.AddCase(XMSHelpers.GetAbutmentPLFCase(aProject.AbutmentPLF0)).Name = "FPLFAbutmentsA";
                aCase.AddCase(XMSHelpers.GetAbutmentPLFCase(aProject.AbutmentPLF1)).Name = "FPLFAbutmentsB";
                aCase.AddCase(XMSHelpers.GetAbutmentPLFCase(aProject.AbutmentPLF2)).Name = "FPLFAbutmentsC";

                aCase.AddCase(XMSHelpers.GetWallPLFCase(aProject.WallPLF0)).Name = "FPLFWallsA";
                aCase.AddCase(XMSHelpers.GetWallPLFCase(aProject.WallPLF1)).Name = "FPLFWallsB";
                aCase.AddCase(XMSHelpers.GetWallPLFCase(aProject.WallPLF2)).Name = "FPLFWallsC";

                aCase.AddCase(XMSHelpers.GetPLFRTACase(aProject.PLFRTAA)).Name = "FPLFRTAA";
                aCase.AddCase(XMSHelpers.GetPLFRTACase(aProject.PLFRTAB)).Name = "FPLFRTAB";
                aCase.AddCase(XMSHelpers.GetPLFRTACase(aProject.PLFRTAC)).Name = "FPLFRTAC";
                aCase.AddCase(XMSHelpers.GetPLFRTACase(aProject.PLFRTAD)).Name = "FPLFRTAD";
                aCase.AddCase(XMSHelpers.GetPLFRTACase(aProject.PLFRTAE)).Name = "FPLFRTAE";
                aCase.AddCase(XMSHelpers.GetPLFRTACase(aProject.PLFRTAF)).Name = "FPLFRTAF";

                aCase.AddCase(XMSHelpers.GetSeismicCase(aProject.Seismic)).Name = "Seismic";
            }
            {
                // The wall system's case is the only child of Wall System. On load it is read back
                // as Cases[0].
                TUCase vCase = aCase.AddCase("Wall System");

                vCase.AddCase(WallSystemCaseLoader.GetWallSystemCase(aProject.WallSystem));

                // These two IDs sit on the root case, not in Desc, and they are the copies
                // SetProjectCase uses to find the mesh maker and group.
                aCase.AddItem("RftMeshMftID").SetInt(aProject.GridMft.ID);
                aCase.AddItem("RftMeshGroupID").SetInt(aProject.GridGroup.ID);
            }
            {
                // Panels are written last, each through GetPanelCase, in list order.
                TUCase vCase = aCase.AddCase("Panels");

                for (int i = 0; i < aProject.Panels.Count; i++)
                {
                    vCase.AddCase(GetPanelCase(aProject.Panels[i]));
                }

            }
            return aCase;
        }
        /// <summary>
        /// Rebuilds a Project from a case written by GetProjectCase, section by section. Items in
        /// the same section that are read later replace earlier ones: UseCapUnit and UniformSoil
        /// end up with their Settings and Soil values.
        /// </summary>
        public static Project SetProjectCase(TUCase aCase)
        {
            // Any exception from here or from the nested panel, unit and helper loaders ends up in
            // the catch below, which shows a message box and returns null. Callers must check for
            // null.
            try
            {
                Project aProject = new Project();

                {
                    // Desc restores the plain project fields. WallingSystemID is read here but is
                    // not used below to find the wall system; that comes from the Wall System
                    // case.
                    TUCase vCase = aCase.GetCase("Desc");

                    vCase.GetItem("Description").GetStr(ref aProject.Description);
                    vCase.GetItem("ProjectNo").GetStr(ref aProject.ProjectNo);
                    vCase.GetItem("Client").GetStr(ref aProject.Client);
                    vCase.GetItem("Location").GetStr(ref aProject.Location);
                    vCase.GetItem("Owner").GetStr(ref aProject.Owner);
                    vCase.GetItem("CreatedBy").GetStr(ref aProject.CreatedBy);
                    vCase.GetItem("CreatedOn").GetStr(ref aProject.CreatedOn);
                    vCase.GetItem("RevisedBy").GetStr(ref aProject.RevisedBy);
                    vCase.GetItem("RevisedOn").GetStr(ref aProject.RevisedOn);
                    vCase.GetItem("RevisionNo").GetStr(ref aProject.RevisionNo);
                    vCase.GetItem("Notes").GetStr(ref aProject.Notes);
                    vCase.GetItem("TrueScale").GetBool(ref aProject.TrueScale);
                    vCase.GetItem("LockbarCost").GetDec(ref aProject.LockBarCost);

                    vCase.GetItem("BaseOffset").GetMM(ref aProject.BaseOffset);
                    vCase.GetItem("MinRftLength").GetMM(ref aProject.MinRftLength);
                    vCase.GetItem("ConformDesign").GetBool(ref aProject.ConformDesign);
                    vCase.GetItem("SoilLevelAtPanel").GetBool(ref aProject.SoilLevelAtPanel);
                    vCase.GetItem("UsePad").GetBool(ref aProject.UsePad);
                    vCase.GetItem("Analysis").GetStr(ref aProject.SpreadsheetEngine);
                    vCase.GetItem("RoundUp").GetBool(ref aProject.RoundUp);
                    vCase.GetItem("AutoFoot").GetBool(ref aProject.AutoFoot);
                    vCase.GetItem("DisableRatio").GetBool(ref aProject.DisableRatio);
                    vCase.GetItem("WallingSystemID").GetInt(ref aProject.WallingSystemId);
                    // Read as an int, matching the rounded value written on save.
                    aProject.GridLengthAccuracy = vCase.GetItem("GridLengthAccuracy").GetInt();
                    vCase.GetItem("ConnUncFtr").GetDec(ref aProject.ConnUncFtr);
                    vCase.GetItem("VSpace").GetDec(ref aProject.VSpace);
                    vCase.GetItem("UseCapUnit").GetBool(ref aProject.UseCapUnit);
                    vCase.GetItem("PCSAbutment").GetDec(ref aProject.PCSAbutment);
                    vCase.GetItem("PCSWall").GetDec(ref aProject.PCSWall);
                    vCase.GetItem("CalcEngine").GetStr(ref aProject.CalcEngineName);
                }
                {
                    // Appends A1 to A18 to AnalysisList in order. A missing item causes the whole
                    // load to fail through the catch.
                    TUCase vvCase = aCase.GetCase("Analysis");

                    for (int i = 1; i <= 18; i++)
                    {
                        // "A" + i and "A" + i.ToString() give the same key. For example, i = 7
                        // gives "A7" for both the stored key and the item name.
                        aProject.AnalysisList.Add(new KeyValuePair<string, bool>("A" + i, vvCase.GetItem("A" + i.ToString()).GetBool()));
                    }

                }
                {
                    TUCase vCase = aCase.GetCase("UOM");

                    vCase.GetItem("DimUOM").GetInt(ref aProject.UOM.DimUOM);
                    vCase.GetItem("DimDec").GetInt(ref aProject.UOM.DimDec);
                    vCase.GetItem("MassUOM").GetInt(ref aProject.UOM.MassUOM);
                    vCase.GetItem("MassDec").GetInt(ref aProject.UOM.MassDec);
                    vCase.GetItem("UnitMassUOM").GetInt(ref aProject.UOM.UnitMassUOM);
                    vCase.GetItem("UnitMassDec").GetInt(ref aProject.UOM.UnitMassDec);
                    vCase.GetItem("LoadUOM").GetInt(ref aProject.UOM.LoadUOM);
                    vCase.GetItem("LoadDec").GetInt(ref aProject.UOM.LoadDec);
                    vCase.GetItem("AreaUOM").GetInt(ref aProject.UOM.AreaUOM);
                    vCase.GetItem("AreaDec").GetInt(ref aProject.UOM.AreaDec);
                    vCase.GetItem("VolUOM").GetInt(ref aProject.UOM.VolUOM);
                    vCase.GetItem("VolDec").GetInt(ref aProject.UOM.VolDec);
                    vCase.GetItem("ForceUOM").GetInt(ref aProject.UOM.ForceUOM);
                    vCase.GetItem("ForceDec").GetInt(ref aProject.UOM.ForceDec);
                    vCase.GetItem("PressureUOM").GetInt(ref aProject.UOM.PressureUOM);
                    vCase.GetItem("PressureDec").GetInt(ref aProject.UOM.PressureDec);
                    vCase.GetItem("AngleUOM").GetInt(ref aProject.UOM.AngleUOM);
                    vCase.GetItem("AngleDec").GetInt(ref aProject.UOM.AngleDec);
                    vCase.GetItem("TempUOM").GetInt(ref aProject.UOM.TempUOM);
                    vCase.GetItem("TempDec").GetInt(ref aProject.UOM.TempDec);
                    vCase.GetItem("DensityUOM").GetInt(ref aProject.UOM.DensityUOM);
                    vCase.GetItem("DensityDec").GetInt(ref aProject.UOM.DensityDec);

                }
                {
                    // UseCapUnit here replaces the value read in Desc. UniformSoil is read again
                    // from Soil just below, and that later read is the value kept.
                    TUCase vCase = aCase.GetCase("Settings");

                    vCase.GetItem("UseCapUnit").GetBool(ref aProject.UseCapUnit);
                    vCase.GetItem("UniformSoil").GetBool(ref aProject.Soil.UniformSoil);
                }
                {
                    // Reads the four soil layers by the names GetProjectCase gave them. A missing
                    // layer case or item throws.
                    TUCase vCase = aCase.GetCase("Soil");

                    vCase.GetItem("UniformSoil").GetBool(ref aProject.Soil.UniformSoil);
                    {
                        TUCase soilCase = vCase.GetCase("Fnd");

                        soilCase.GetItem("FndDescription").GetStr(ref aProject.Soil.FndDesc);
                        soilCase.GetItem("FndFrictionAngle").GetDeg(ref aProject.Soil.FndFric);
                        soilCase.GetItem("FndUnitWeight").GetKNPM3(ref aProject.Soil.FndWgt);
                        soilCase.GetItem("FndMFULS").GetDec(ref aProject.Soil.FndMFULS);
                        soilCase.GetItem("FndMFSLS").GetDec(ref aProject.Soil.FndMFSLS);
                    }
                    {
                        TUCase soilCase = vCase.GetCase("Pad");

                        soilCase.GetItem("PadDescription").GetStr(ref aProject.Soil.PadDesc);
                        soilCase.GetItem("PadFrictionAngle").GetDeg(ref aProject.Soil.PadFric);
                        soilCase.GetItem("PadUnitWeight").GetKNPM3(ref aProject.Soil.PadWgt);
                        soilCase.GetItem("PadMFULS").GetDec(ref aProject.Soil.PadMFULS);
                        soilCase.GetItem("PadMFSLS").GetDec(ref aProject.Soil.PadMFSLS);
                    }
                    {
                        TUCase soilCase = vCase.GetCase("Rft");

                        soilCase.GetItem("RftFrictionAngle").GetDeg(ref aProject.Soil.RftFric);
                        soilCase.GetItem("RftInterfaceAngle").GetDeg(ref aProject.Soil.RftIntf);
                        soilCase.GetItem("RftUnitWeight").GetKNPM3(ref aProject.Soil.RftWgt);
                        soilCase.GetItem("RftDescription").GetStr(ref aProject.Soil.RftDesc);
                        soilCase.GetItem("RftMFULS").GetDec(ref aProject.Soil.RftMFULS);
                        soilCase.GetItem("RftMFSLS").GetDec(ref aProject.Soil.RftMFSLS);
                    }
                    {
                        TUCase soilCase = vCase.GetCase("Rtn");

                        soilCase.GetItem("RtnMFULS").GetDec(ref aProject.Soil.RtnMFULS);
                        soilCase.GetItem("RtnMFSLS").GetDec(ref aProject.Soil.RtnMFSLS);
                        soilCase.GetItem("RtnInterfaceAngle").GetDeg(ref aProject.Soil.RtnIntf);
                        soilCase.GetItem("RtnUnitWeight").GetKNPM3(ref aProject.Soil.RtnWgt);
                        soilCase.GetItem("RtnFrictionAngle").GetDeg(ref aProject.Soil.RtnFric);
                        soilCase.GetItem("RtnDescription").GetStr(ref aProject.Soil.RtnDesc);
                    }
                }
                {
                    // Looks up children by the names "0" to CCount-1, not by position. This works
                    // only while the saved names run on from 0 without gaps.
                    TUCase vCase = aCase.GetCase("Soil Profile");

                    for (int r = 0; r < vCase.CCount; r++)
                    {
                        // Every grade value is read with GetMM, the same way it was written, loads
                        // included.
                        TUCase hCase = vCase.GetCase(r.ToString());

                        SoilGrade sg = new SoilGrade();
                        sg.Pos = hCase.GetItem("Pos").GetMM();
                        sg.Upper1 = hCase.GetItem("UpperLevel1").GetMM();
                        sg.Upper2 = hCase.GetItem("UpperLevel2").GetMM();
                        sg.Lower = hCase.GetItem("LowerLevel").GetMM();
                        sg.ToeSlope = hCase.GetItem("ToeSlope").GetMM();
                        sg.ToeOffset = hCase.GetItem("ToeOffset").GetMM();
                        sg.BackSlope = hCase.GetItem("BackSlope").GetMM();
                        sg.LiveLoad = hCase.GetItem("LiveLoad").GetMM();
                        sg.DeadLoad = hCase.GetItem("DeadLoad").GetMM();
                        sg.LiveDist = hCase.GetItem("LiveDist").GetMM();
                        sg.DeadDist = hCase.GetItem("DeadDist").GetMM();

                        aProject.Soil.GradeLine.Add(sg);
                    }
                }
                {
                    // Reads the factor cases by position, taking each name from the case itself.
                    TUCase vCase = aCase.GetCase("Partial Factors");
                    for (int r = 0; r < vCase.CCount; r++)
                    {
                        TUCase hCase = vCase.Cases[r];

                        // The constructor takes Min, Val and Max in that order, which differs from
                        // the Val, Min, Max order the items were written in.
                        aProject.PartialFactors.Add(new ElvaTec.Factor(hCase.Name, hCase.GetItem("Min").GetDec(), hCase.GetItem("Val").GetDec(), hCase.GetItem("Max").GetDec()));
                    }
                }
                {
                    // Each named case is handed to the helper that matches its writer. A missing
                    // name makes the load fail.
                    aProject.AbutmentPLF0 = XMSHelpers.SetAbutmentPLFCase(aCase.GetCase("FPLFAbutmentsA"));
                    aProject.AbutmentPLF1 = XMSHelpers.SetAbutmentPLFCase(aCase.GetCase("FPLFAbutmentsB"));
                    aProject.AbutmentPLF2 = XMSHelpers.SetAbutmentPLFCase(aCase.GetCase("FPLFAbutmentsC"));

                    aProject.WallPLF0 = XMSHelpers.SetWallPLFCase(aCase.GetCase("FPLFWallsA"));
                    aProject.WallPLF1 = XMSHelpers.SetWallPLFCase(aCase.GetCase("FPLFWallsB"));
                    aProject.WallPLF2 = XMSHelpers.SetWallPLFCase(aCase.GetCase("FPLFWallsC"));

                    aProject.PLFRTAA = XMSHelpers.SetPLFRTACase(aCase.GetCase("FPLFRTAA"));
                    aProject.PLFRTAB = XMSHelpers.SetPLFRTACase(aCase.GetCase("FPLFRTAB"));
                    aProject.PLFRTAC = XMSHelpers.SetPLFRTACase(aCase.GetCase("FPLFRTAC"));
                    aProject.PLFRTAD = XMSHelpers.SetPLFRTACase(aCase.GetCase("FPLFRTAD"));
                    aProject.PLFRTAE = XMSHelpers.SetPLFRTACase(aCase.GetCase("FPLFRTAE"));
                    aProject.PLFRTAF = XMSHelpers.SetPLFRTACase(aCase.GetCase("FPLFRTAF"));

                    aProject.Seismic = XMSHelpers.SetSeismicCase(aCase.GetCase("Seismic"));
                }
                {
                    // Expects the wall system case as the first child. The wall system must be
                    // loaded before the mesh lookups and panels that depend on it.
                    TUCase vCase = aCase.GetCase("Wall System").Cases[0];

                    aProject.WallSystem = WallSystemCaseLoader.SetWallSystemCase(vCase);
                    // The mesh maker is found in the wall system just loaded, and then the group
                    // inside that maker. So this order has to stay.
                    aProject.GridMft = aProject.WallSystem.GridMfts.getById(aCase.GetItem("RftMeshMftID").GetInt());
                    aProject.GridGroup = aProject.GridMft.GridGroups.getById(aCase.GetItem("RftMeshGroupID").GetInt());
                }
                {
                    // Panels are loaded last because SetPanelCase needs the project's UnitGroups,
                    // the wall system's UnitList and the chosen group's GridList.
                    TUCase vCase = aCase.GetCase("Panels");

                    for (int i = 0; i < vCase.CCount; i++)
                    {
                        // Every panel resolves its units and grids against the same two
                        // project-wide lists.
                        aProject.Panels.Add(SetPanelCase(vCase.Cases[i], aProject, aProject.WallSystem.UnitList, aProject.GridGroup.GridList));
                    }
                }

                return aProject;
            }
            catch (Exception ex)
            {
                // The error is shown to the user, and null stands in for the project. The
                // exception itself is not passed on.
                MessageBox.Show("Case Loader error:" + ex.Message);
                return null;
            }
        }

        #endregion
    }
}
