/*
 * Models one wall panel: its geometry, loads and soil settings, its stack of units, and values
 * derived from them and from the owning Project. Its position along the wall comes from the
 * lengths of the panels before it in Project.Panels, and its soil ranges come from the project
 * grade line over that span. Footing depth and grid length minimums combine stored user values
 * with rules chosen by Project.CalcEngineName. A Project must be passed in before any ID setter or
 * derived property is used, since they all reach through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZensaLia
{
    public class Panel
    {
        public Project Project = null;
        /// <summary>
        /// Units run upward from index 0: PanelUnit.RftHeight sums the heights of earlier entries
        /// and IsBotUnit tests Units[0].
        /// </summary>
        public PanelUnits Units;
        public BridgeSupport BridgeSupport = new BridgeSupport();
        public LineLoads HorzLineLoad = new LineLoads();
        public LineLoads VertLineLoad = new LineLoads();

        private int _PadMeshID;
        public int PanelGroup;
        public UnitGroup WallingGroup;
        public double ToeSlope, SoilAngle, FootRatio, GridRatio;
        public double NFDensity, LiveLoad, DeadLoad, LLHorzLoad, PLoad;
        public bool Saturated;
        public bool PadRftPresent, PadRftLocked, UnlockGridLength, UnlockFoot;
        public double Height, Length, BaseOffset, ToeOffset, FootingDepth;
        public double PadRftLength, MinFoot, NFWidth;
        public double LiveDist, DeadDist, PDist;
        public double LLHorzOffset, LLHorzWidth, LLHorzEccentricity;
        public double LLVertOffset, LLVertLoad, LLVertWidth, LLVertEccentricity;
        public double WaterLevel1, WaterLevel2;
        public double MinLength, SoilOffset, SoilBreak;
        Grid _PadRftMesh;

        PanelType _PanelType;
        GravityType _GravityType;

        public double _MinFootingDepth;
        public double _MinGridLength;

        public Panel(Project aProject)
        {
            this.Project = aProject;
            Units = new PanelUnits(this);
        }
        /// <summary>
        /// PadMeshID and PadRftMesh keep the ID and the grid object in step; setting the ID looks
        /// the grid up in Project.Grids, and setting the grid needs a non-null value.
        /// </summary>
        public int PadMeshID
        {
            get
            {
                return _PadMeshID;
            }
            set
            {
                _PadRftMesh = Project.Grids.FindByID(value);
                _PadMeshID = value;
            }
        }
        public Grid PadRftMesh
        {
            get
            {
                return _PadRftMesh;
            }
            set
            {
                _PadRftMesh = value;
                _PadMeshID = value.ID;
            }
        }
        /// <summary>
        /// Longest GridLength among units that have a grid; 0 when there are no units or none has a
        /// grid.
        /// </summary>
        public double GetBaseLength()
        {
            double result;
            if (Units.Count == 0) result = 0.0;
            else
            {
                result = 0.0;
                for (int i = 0; i < Units.Count; i++)
                {
                    if (Units[i].GridPresent)
                    {
                        result = Math.Max(result, Units[i].GridLength);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Counts the pad reinforcement, when present, plus each unit with a grid, so it can be one
        /// more than the number of course grids.
        /// </summary>
        public int GridCount()
        {
            int result = 0;
            if (PadRftPresent) result++;
            foreach (PanelUnit panelUnit in Units) if (panelUnit.GridPresent) result++;
            return result;
        }

        /// <summary>
        /// Selects the first unit's row on the pad grid's ConnU, writes WW onto it and returns that
        /// same Formula object, so the change is seen by anything else reading the grid's ConnU;
        /// the freshly created Formula is discarded. Needs PadRftMesh set and at least one unit.
        /// Example: Height 3000, unit width 300 and density 20 give WW = 3 × 20 × 0.3 = 18.
        /// </summary>
        public ElvaTec.Formula PadRftConnStr
        {
            get
            {
                ElvaTec.Formula result = new ElvaTec.Formula();
                PadRftMesh.ConnU.SetUnit(Units[0].UnitID);
                result = PadRftMesh.ConnU;
                result.WW = Height / 1000 * Units[0].WallUnit.Density * Units[0].WallUnit.Width / 1000;
                return result;
            }
        }
        /// <summary>
        /// Same steps as PadRftConnStr, on ConnS and keyed by the first unit's WallUnit.ID.
        /// </summary>
        public ElvaTec.Formula PadRftServiceStr
        {
            get
            {
                ElvaTec.Formula result = new ElvaTec.Formula();
                PadRftMesh.ConnS.SetUnit(Units[0].WallUnit.ID);
                result = PadRftMesh.ConnS;
                result.WW = Height / 1000 * Units[0].WallUnit.Density * Units[0].WallUnit.Width / 1000;
                return result;
            }
        }
        public double PadRftHeight
        {
            get { return 0; }
        }


        public PanelType PanelType
        {
            get { return _PanelType; }
            set { _PanelType = value; }
        }
        public GravityType GravityType
        {
            get { return _GravityType; }
            set { _GravityType = value; }
        }
        /// <summary>
        /// Position in Project.Panels by reference; -1 when the panel is not listed, which makes
        /// PanelOffset 0.
        /// </summary>
        public int PanelIndex
        {
            get
            {
                return Project.Panels.IndexOf(this);
            }
        }
        public double PanelOffset
        { // Offset of leftmost extent of the panel from the xref point
            get
            {
                // Sums the lengths of every earlier panel; with 5000 and 3000 before this one the
                // offset is 8000.
                double result = 0;
                for (int i = 0; i < PanelIndex; i++)
                {
                    result += Project.Panels[i].Length;
                }
                return result;
            }
        }
        /// <summary>
        /// Range of the grade line's lower level over the panel's span: seeded from the level at
        /// the left edge, widened by each grade point IsBetween reports inside the span, then by
        /// the level at the right edge. Fewer than two grade points give 0 to 0.
        /// </summary>
        public MinMaxDbl LowerSoilHeight
        {
            get
            {
                MinMaxDbl result = new MinMaxDbl();
                if (Project.Soil.GradeLine.Count < 2)
                {
                    result.MinValue = 0;
                    result.MaxValue = 0;
                }
                else
                {
                    double Offset = PanelOffset;
                    result.MaxValue = Project.Soil.GradeLine.GetLowerLevelAtPos(Offset, true, true);
                    result.MinValue = result.MaxValue;
                    for (int i = 0; i < Project.Soil.GradeLine.Count; i++)
                    {
                        if (Project.Soil.GradeLine.IsBetween(Offset, Offset + Length, i))
                        {
                            result.MaxValue = Math.Max(result.MaxValue, Project.Soil.GradeLine[i].Lower);
                            result.MinValue = Math.Min(result.MinValue, Project.Soil.GradeLine[i].Lower);
                        }
                    }
                    Offset = Offset + Length;
                    result.MaxValue = Math.Max(result.MaxValue, Project.Soil.GradeLine.GetLowerLevelAtPos(Offset, false, true));
                    result.MinValue = Math.Min(result.MinValue, Project.Soil.GradeLine.GetLowerLevelAtPos(Offset, false, true));
                }
                return result;
            }
        }
        /// <summary>
        /// Same scan as LowerSoilHeight, on Upper1.
        /// </summary>
        public MinMaxDbl UpperSoilHeight1
        {
            get
            {
                MinMaxDbl result = new MinMaxDbl();
                if (Project.Soil.GradeLine.Count < 2)
                {
                    result.MinValue = 0;
                    result.MaxValue = 0;
                }
                else
                {
                    double Offset = PanelOffset;
                    result.MaxValue = Project.Soil.GradeLine.GetUpperLevel1AtPos(Offset, true, true);
                    result.MinValue = result.MaxValue;
                    for (int i = 0; i < Project.Soil.GradeLine.Count; i++)
                    {
                        if (Project.Soil.GradeLine.IsBetween(Offset, Offset + Length, i))
                        {
                            result.MaxValue = Math.Max(result.MaxValue, Project.Soil.GradeLine[i].Upper1);
                            result.MinValue = Math.Min(result.MinValue, Project.Soil.GradeLine[i].Upper1);
                        }
                    }
                    Offset = Offset + Length;
                    result.MaxValue = Math.Max(result.MaxValue, Project.Soil.GradeLine.GetUpperLevel1AtPos(Offset, false, true));
                    result.MinValue = Math.Min(result.MinValue, Project.Soil.GradeLine.GetUpperLevel1AtPos(Offset, false, true));
                }
                // Without SoilLevelAtPanel the range collapses so MaxValue reports the lowest
                // level.
                if (!Project.SoilLevelAtPanel)
                {
                    result.MaxValue = result.MinValue;
                }
                return result;
            }
        }
        /// <summary>
        /// Same scan as LowerSoilHeight on Upper2, with no SoilLevelAtPanel collapse.
        /// </summary>
        public MinMaxDbl UpperSoilHeight2
        {
            get
            {
                MinMaxDbl result = new MinMaxDbl();
                if (Project.Soil.GradeLine.Count < 2)
                {
                    result.MinValue = 0;
                    result.MaxValue = 0;
                }
                else
                {
                    double Offset = PanelOffset;
                    result.MaxValue = Project.Soil.GradeLine.GetUpperLevel2AtPos(Offset, true, true);
                    result.MinValue = result.MaxValue;
                    for (int i = 0; i < Project.Soil.GradeLine.Count; i++)
                    {
                        if (Project.Soil.GradeLine.IsBetween(Offset, Offset + Length, i))
                        {
                            result.MaxValue = Math.Max(result.MaxValue, Project.Soil.GradeLine[i].Upper2);
                            result.MinValue = Math.Min(result.MinValue, Project.Soil.GradeLine[i].Upper2);
                        }
                    }
                    Offset = Offset + Length;
                    result.MaxValue = Math.Max(result.MaxValue, Project.Soil.GradeLine.GetUpperLevel2AtPos(Offset, false, true));
                    result.MinValue = Math.Min(result.MinValue, Project.Soil.GradeLine.GetUpperLevel2AtPos(Offset, false, true));
                }
                return result;
            }
        }
        /// <summary>
        /// Returns a slope in degrees as text, or "N/A" when the two upper soil maxima are equal.
        /// Dimensions are divided by 1000, SoilAngle is turned into radians and lowered to any
        /// smaller slope found, later checks overwrite slopeAngle set by earlier ones, and the
        /// result is the smaller of slopeAngle and the lowered soil angle.
        /// </summary>
        public string BrokenSlope
        {
            get
            {
                string result;
                double slopeAngle = 0;
                double soilAngleRad = (SoilAngle * 3.1415) / 180;
                double yy = (UpperSoilHeight2.MaxValue - UpperSoilHeight1.MaxValue) / 1000;
                double bb = SoilBreak / 1000;
                double xx = SoilOffset / 1000;
                double h = Height / 1000;
                if ((xx != 0) && (xx < 2 * h))
                {
                    slopeAngle = Math.Atan(yy / (xx + yy * Math.Tan(-soilAngleRad)));
                    if (slopeAngle < soilAngleRad)
                    {
                        soilAngleRad = slopeAngle;
                    }
                }
                // At an offset of exactly 2h neither offset branch runs.
                if (xx > (2 * h))
                {
                    slopeAngle = 0;
                    if (slopeAngle < soilAngleRad)
                    {
                        soilAngleRad = slopeAngle;
                    }
                }
                if ((xx == 0) && (bb > (2 * h)))
                {
                    slopeAngle = soilAngleRad;
                }
                // A break closer than 2h uses the rise over 2h. Example: rise 1, Height 2000 (h =
                // 2), break 1 and offset 0 give atan(1 / 4) ≈ 14.04°, below a 30° soil angle, so
                // 14.04 is returned.
                if (bb < (2 * h))
                {
                    slopeAngle = Math.Atan(yy / (2 * h));
                    if (slopeAngle < soilAngleRad)
                    {
                        soilAngleRad = slopeAngle;
                    }
                }
                slopeAngle = Math.Min(slopeAngle, soilAngleRad);
                if (yy != 0)
                {
                    // Convert.ToString formats with the current culture.
                    result = Convert.ToString((180 * slopeAngle) / Math.PI);
                }
                else
                {
                    result = "N/A";
                }
                return result;
            }
        }
        /// <summary>
        /// True only when no unit has a grid and there is no pad; setting true clears all of them,
        /// setting false changes nothing.
        /// </summary>
        public bool GravityPanel
        {
            get
            {
                bool result = true;
                for (int i = 0; i < Units.Count; i++)
                {
                    if (Units[i].GridPresent)
                    {
                        result = false;
                    }
                }
                result = result && (PadRftPresent == false);
                return result;
            }
            set
            {
                if (value == true)
                {
                    for (int i = 0; i < Units.Count; i++)
                    {
                        Units[i].GridPresent = false;
                    }
                    PadRftPresent = false;
                }
            }
        }
        /// <summary>
        /// Starts from the larger of the user minimum and FootRatio times the soil height
        /// difference (both skipped when IgnoreUser), adds (1000 − ToeOffset)·tan(ToeSlope) for a
        /// toe offset in (0, 1000], and raises BS8006 results to at least 450. Example: user 300,
        /// FootRatio 0.1, difference 4000 − 0 − 1 = 3999 and toe offset 400 at 45° give about 399.9
        /// + 600 ≈ 1000.
        /// </summary>
        private double CalcMinFootingDepth(bool IgnoreUser)
        {
            double result;

            double MaxHeightDif = UpperSoilHeight1.MaxValue - LowerSoilHeight.MinValue - 1;

            double MinValue = 0;
            if (!IgnoreUser) MinValue = Math.Max(MinValue, _MinFootingDepth);
            if (!IgnoreUser) MinValue = Math.Max(MinValue, FootRatio * MaxHeightDif);

            double AddDepth = ToeOffset;
            if ((AddDepth <= 1000) && (AddDepth > 0))
            {
                MinValue = (1000 - AddDepth) * Math.Tan(ToeSlope * 3.14 / 180) + MinValue;
            }
            if (Project.CalcEngineName == "BS8006")
            {
                MinValue = Math.Max(MinValue, 450);
            }
            result = MinValue;
            return result;
        }
        public double MinFootingDepth
        {
            get { return CalcMinFootingDepth(false); }
            // Stores the user minimum only when it changes and raises FootingDepth to that stored
            // value; the getter returns the calculated depth, so it can read back larger than what
            // was set.
            set
            {
                if (value != _MinFootingDepth)
                {
                    _MinFootingDepth = value;
                    if (FootingDepth < _MinFootingDepth)
                    {
                        FootingDepth = _MinFootingDepth;
                    }
                }
            }
        }

        public double MinGridLength
        {
            get
            {
                double result;
                // Without a "BoolAbu" factor, GetFactor returns a default Factor whose Value is 0;
                // Value 1 marks bridge partial factors.
                bool BridgePF = Project.PartialFactors.GetFactor("BoolAbu").Value == 1;
                // With DisableRatio the stored value is returned alone. Otherwise it is raised to
                // GridRatio × Height and engine floors: BS8006 walls 3000, other BS8006 panels
                // max(0.7H + 2000, 7000), RTA bridges max(0.6H, 7000), other RTA max(0.6H + 1000,
                // 2000). Example: RTA non-bridge, Height 6000, GridRatio 0.7, stored 0 gives
                // max(4200, 4600, 2000) = 4600.
                result = _MinGridLength;
                if (!Project.DisableRatio)
                {
                    result = Math.Max(_MinGridLength, GridRatio * Height);
                    if ((Project.CalcEngineName == "BS8006") && (PanelType != ZensaLia.PanelType.Wall))
                    {
                        result = Math.Max(result, (0.7 * Height) + 2000);
                    }
                    if ((Project.CalcEngineName == "BS8006") && (PanelType == ZensaLia.PanelType.Wall))
                    {
                        result = Math.Max(3000, result);
                    }
                    if ((Project.CalcEngineName == "BS8006") && (PanelType != ZensaLia.PanelType.Wall))
                    {
                        result = Math.Max(7000, result);
                    }
                    if (Project.CalcEngineName == "RTA")
                    {
                        if (BridgePF)
                        {
                            result = Math.Max((0.6 * Height), Math.Max(7000, result));
                        }
                        else
                        {
                            result = Math.Max((0.6 * Height) + 1000, Math.Max(2000, result));
                        }
                    }
                }
                return result;
            }
            set
            {
                // A value of 0 derives a default from Height: 0.6H for AS4678 and NCMA and the
                // BS8006 floors used by the getter; other engines store 0. Example: a BS8006 wall
                // stores 3000.
                if (value == 0)
                {
                    double defaultValue = value;
                    if (Project.CalcEngineName == "AS4678") defaultValue = Math.Max(defaultValue, 0.6 * Height);
                    if (Project.CalcEngineName == "NCMA") defaultValue = Math.Max(defaultValue, 0.6 * Height);
                    if ((Project.CalcEngineName == "BS8006") && (PanelType != ZensaLia.PanelType.Wall))
                    {
                        defaultValue = Math.Max(defaultValue, (0.7 * Height) + 2000);
                    }
                    if ((Project.CalcEngineName == "BS8006") && (PanelType == ZensaLia.PanelType.Wall))
                    {
                        defaultValue = Math.Max(3000, defaultValue);
                    }
                    if ((Project.CalcEngineName == "BS8006") && (PanelType != ZensaLia.PanelType.Wall))
                    {
                        defaultValue = Math.Max(7000, defaultValue);
                    }
                    _MinGridLength = defaultValue;
                }
                else
                {
                    _MinGridLength = value;
                }
                // Each unit's GridLength is raised to the stored minimum; longer ones are left
                // alone.
                for (int i = 0; i < Units.Count; i++)
                {
                    if (Units[i].GridLength < _MinGridLength)
                    {
                        Units[i].GridLength = _MinGridLength;
                    }
                }
            }
        }
    }
    public class PanelList : List<Panel>
    {
    }
}
