/*
 * Holds a project's descriptive text, settings and engineering inputs, and is the root that panels
 * reach through. Panels read CalcEngineName to pick engine rules, PartialFactors by name, Grids to
 * resolve grid IDs, Soil.GradeLine for soil levels, and the SoilLevelAtPanel and DisableRatio
 * switches. The remaining classes are plain data: seismic inputs, unit-of-measure choices, line
 * loads, bridge support dimensions and per-load-case partial load factor sets.
 */
using System;
using ElvaTec;

namespace ZensaLia
{
    public class Project
    {
        public string AppName;
        public string AppVersion;
        public double FileVersion;
        /// <summary>
        /// Compared with the exact strings "BS8006", "RTA", "AS4678" and "NCMA" by Panel; any other
        /// value takes none of those rules.
        /// </summary>
        public string CalcEngineName;
        public string SpreadsheetEngine;
        public int WallingSystemId;
        public WallSystem WallSystem = null;
        /// <summary>
        /// Order matters: a panel's PanelOffset sums the lengths of the panels before it here.
        /// </summary>
        public PanelList Panels = new PanelList();
        public string Description;
        public string ProjectNo;
        public string Client;
        public string Location;
        public string Owner;
        public string CreatedBy;
        public string RevisedBy;
        public string RevisionNo;
        public string Notes;
        public string CreatedOn;
        public string RevisedOn;
        public double GridLengthAccuracy;
        public double BaseOffset;
        public double MinRftLength;
        public double LockBarCost;
        public bool TrueScale;
        public bool ConformDesign;
        public bool GravityWall;
        public bool UsePad;
        /// <summary>
        /// When false, Panel.UpperSoilHeight1 reports its minimum as the maximum too.
        /// </summary>
        public bool SoilLevelAtPanel;
        public bool RoundUp;
        public bool AutoFoot;
        /// <summary>
        /// When true, Panel.MinGridLength returns the stored minimum without ratio or engine
        /// floors.
        /// </summary>
        public bool DisableRatio;
        public bool UseCapUnit;
        public string ProdName;
        public string MeshMftName;
        public string MeshGroupName;

        private int LockCount = 0;
        /// <summary>
        /// Looked up by name through GetFactor; Panel reads a "BoolAbu" factor from it.
        /// </summary>
        public FactorList PartialFactors = new FactorList();
        public Soil Soil = new Soil();
        /// <summary>
        /// Panels and units resolve grid IDs here through FindByID.
        /// </summary>
        public ActiveGrids Grids = new ActiveGrids();
        public AnalysisList AnalysisList = new AnalysisList();

        public double PCSAbutment;
        public double PCSWall;
        public double ConnUncFtr;
        public double VSpace;

        public GridMft GridMft = null;
        public GridGroup GridGroup = null;
        public Seismic Seismic = new Seismic();
        public UOM UOM = new UOM();
        /// <summary>
        /// One set per load case, numbered 0 to 2 by constructor argument; the abutment sets follow
        /// the same numbering.
        /// </summary>
        public WallPLF WallPLF0 = new WallPLF(0);
        public WallPLF WallPLF1 = new WallPLF(1);
        public WallPLF WallPLF2 = new WallPLF(2);
        public AbutmentPLF AbutmentPLF0 = new AbutmentPLF(0);
        public AbutmentPLF AbutmentPLF1 = new AbutmentPLF(1);
        public AbutmentPLF AbutmentPLF2 = new AbutmentPLF(2);
        /// <summary>
        /// Six RTA factor sets, A to F, take cases 0 to 5 in order.
        /// </summary>
        public PLFRTA PLFRTAA = new PLFRTA(0);
        public PLFRTA PLFRTAB = new PLFRTA(1);
        public PLFRTA PLFRTAC = new PLFRTA(2);
        public PLFRTA PLFRTAD = new PLFRTA(3);
        public PLFRTA PLFRTAE = new PLFRTA(4);
        public PLFRTA PLFRTAF = new PLFRTA(5);

    }
    public class Seismic
    {
        public bool Active;
        public double PGA;
        public double LateralDisp;
        public int LoopLimit;
        public int procct;
    }

    public class UOM
    {
        public int DimUOM;
        public int MassUOM;
        public int UnitMassUOM;
        public int LoadUOM;
        public int AreaUOM;
        public int VolUOM;
        public int ForceUOM;
        public int PressureUOM;
        public int AngleUOM;
        public int TempUOM;
        public int DensityUOM;
        public int DimDec;
        public int MassDec;
        public int UnitMassDec;
        public int LoadDec;
        public int AreaDec;
        public int VolDec;
        public int ForceDec;
        public int PressureDec;
        public int AngleDec;
        public int TempDec;
        public int DensityDec;
    }

    /// <summary>
    /// Panel keeps one instance for horizontal and one for vertical line loads.
    /// </summary>
    public class LineLoads
    {
        public bool VertLoad;
        public double Offset;
        public double Load;
        public double Width;
        public double Eccentricity;
    }

    public class BridgeSupport
    {
        public double DimA, DimB, DimP, DimQ, DimT, DimESL;
        public double SLDL, FLDL, Density, FHA, FHAB, ESLL, SLLL, UseFHA;
    }

    public class PLFRTA
    {
        public double A, B, C, D, E, F, G, H, I;
        /// <summary>
        /// The -1 default is always replaced by the constructor argument.
        /// </summary>
        public int _RTACase = -1;
        public PLFRTA(int aRTACase)
        {
            _RTACase = aRTACase;
        }
    }

    public class WallPLF
    {
        public int PLFLoadCaseIndex;
        public double Ffs1;
        public double Ffs2;
        public double Ffs3;
        public double Fq1;
        public double Fq2;
        public WallPLF(int Index)
        {
            PLFLoadCaseIndex = Index;
        }
    }

    public class AbutmentPLF
    {
        public int PLFLoadCaseIndex;
        public double Ffs1;
        public double Ffs2;
        public double Ffs3;
        public double Ffs4;
        public double Fq1;
        public double Fq2;
        public double Fq3;
        public double Fq4;
        public double Fq5;
        public double Fq6;
        public double Ff1;
        public double Ff2;
        public AbutmentPLF(int Index)
        {
            PLFLoadCaseIndex = Index;
        }
    }
}
