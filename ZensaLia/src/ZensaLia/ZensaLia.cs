/*
 * Stores soil parameters and block-unit catalogues, and works out grade levels at any position
 * along a horizontal axis. Each Soil owns a GradeLine, which is a list of SoilGrade points. A
 * level query calls GetIdxAtPos to find the pair of points around the position. It then intersects
 * a vertical probe line with the segment between those points, using the slope-intercept helpers,
 * and extrapolates from the end segments outside the point range. UnitGroups, UnitGroup and
 * ActiveGrids each offer a lookup by integer ID over their list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaTec;

namespace ZensaLia
{
    /// <summary>
    /// Pairs each Grid with a bool. Nothing in this class reads the bool.
    /// </summary>
    public class ActiveGrids : List<KeyValuePair<Grid, bool>>
    {

        public Grid FindByID(int ID)
        {
            // When no pair matches, FirstOrDefault returns the default KeyValuePair, so the result
            // is the default value of Grid rather than an exception.
            return this.Where(x => x.Key.ID == ID).FirstOrDefault().Key;
        }
    }

	public class Soil
	{
		public string UniDesc;
		public string RftDesc;
		public string RtnDesc;
		public string FndDesc;
		public string PadDesc;
		public bool UniformSoil;
		public double UniFric;
		public double UniWgt;
		public double UniUSS;
		public double UniUBC;
        public double RftFric;
        public double RftIntf;
        public double RftMFULS;
        public double FndBearCap;
        public double ChainStart;
        public double AutoBear;
        public double RftMFSLS;
        public double RtnMFULS;
        public double RtnMFSLS;
        public double FndMFULS;
        public double FndMFSLS;
        public double PadMFULS;
        public double PadMFSLS;
        public double RtnIntf;
        public double RftWgt;
        public double RtnFric;
        public double RtnWgt;
        public double FndFric;
        public double FndWgt;
        public double PadFric;
        public double PadWgt;

        /// <summary>
        /// The constructor replaces this null initializer, so a Soil made with new Soil() starts
        /// with an empty grade line, not null.
        /// </summary>
        public GradeLine GradeLine = null;

		public Soil()
		{
            GradeLine = new GradeLine();
		}
	}

    /// <summary>
    /// The scan in GetIdxAtPos and the segment choice in GetLevelsAtPos only make sense when points
    /// are stored in ascending Pos order. Nothing here sorts them or enforces that order.
    /// </summary>
    public class GradeLine : List<SoilGrade>
    {
        public bool IsBetween(double pos1, double pos2, int Idx)
        {
            // Both bounds are strict, so a point lying exactly on pos1 or pos2 returns false. An
            // Idx outside the list throws from the List indexer.
            return (this[Idx].Pos > pos1) && (this[Idx].Pos < pos2);
        }

        /// <summary>
        /// Gives the line through P1 and P2 in y = slope * x + intercept form. For example, P1 (0,
        /// 10) and P2 (10, 20) give slope 1 and intercept 10.
        /// </summary>
        public static void Intersection_GetEquation(RPoint P1, RPoint P2, ref double slope, ref double intercept)
        {
            if (P1.X != P2.X)
            {
                slope = (P2.Y - P1.Y) / (P2.X - P1.X);
            }
            else
            {
                // A vertical pair has no finite slope, so 1e11 makes the line extremely steep. The
                // intercept below is then P1.Y - 1e11 * P1.X.
                slope = 100000000000.0;
            }
            intercept = P1.Y - slope * P1.X;
        }

        /// <summary>
        /// Solves both lines in slope-intercept form and writes the crossing point into IntPoint.
        /// The result is true when LinesInfinite is set, or when the crossing X lies within the X
        /// range of both segments.
        /// </summary>
        public static bool Intersection(RPoint P1, RPoint P2, RPoint P3, RPoint P4, ref RPoint IntPoint, bool LinesInfinite)
        {
            bool ret = false;
            double m1 = 0, m2 = 0, i1 = 0, i2 = 0;
            Intersection_GetEquation(P1, P2, ref m1, ref i1);
            Intersection_GetEquation(P3, P4, ref m2, ref i2);
            if ((m1 - m2) != 0)
            {
                // Setting m1 * x + i1 equal to m2 * x + i2 gives x = (i2 - i1) / (m1 - m2).
                IntPoint.X = (i2 - i1) / (m1 - m2);
            }
            else
            {
                // With equal slopes X becomes 0, and Y is still taken from the first line, so
                // IntPoint ends up at (0, i1).
                IntPoint.X = 0;
            }
            IntPoint.Y = IntPoint.X * m1 + i1;
            // Only X ranges are checked, which is enough because each line's Y is fixed by its X.
            ret = (LinesInfinite) || ((IntPoint.X >= Math.Min(P1.X, P2.X)) && (IntPoint.X <= Math.Max(P1.X, P2.X)) && (IntPoint.X >= Math.Min(P3.X, P4.X)) && (IntPoint.X <= Math.Max(P3.X, P4.X)));
            return ret;
        }

        /// <summary>
        /// Returns the index of the first point whose Pos is at or beyond APos. It returns Count
        /// when APos is past every point, and 0 for an empty list. With Before set, it returns the
        /// index just below that, never less than 0.
        /// </summary>
        public int GetIdxAtPos(double APos, bool Before)
        {
            int ret = 0;
            if (this.Count > 0)
            {
                int fnd = 0;
                // With Pos 0, 10, 20 and APos 15, the loop stops at fnd 2, giving 2, or 1 with
                // Before. APos 10 stops at 1, because 10 > 10 is false.
                while ((fnd < this.Count) && (APos > this[fnd].Pos))
                {
                    fnd += 1;
                }
                if (Before)
                {
                    ret = Math.Max(0, fnd - 1);
                }
                else
                {
                    ret =  fnd;
                }
            }
            return ret;
        }


        /// <summary>
        /// Finds the grade levels at APos by intersecting a vertical probe line at APos with the
        /// grade segment around it. For example, points (Pos 0, Lower 10) and (Pos 10, Lower 20)
        /// with APos 5 give LowerLevel 15. A single point gives its own levels everywhere, and an
        /// empty list yields 0 for all three levels.
        /// </summary>
        public void GetLevelsAtPos(double APos, ref double LowerLevel, ref double UpperLevel1, ref double UpperLevel2)
        {
            if (this.Count == 1)
            {
                LowerLevel = this[0].Lower;
                UpperLevel1 = this[0].Upper1;
                UpperLevel2 = this[0].Upper2;
            }
            else if (this.Count > 0)
            {
                // Index 0 means APos lies at or before the first point, and index Count means it
                // lies after the last. Shifting Idx to 1 or Count - 1 keeps Idx - 1 and Idx valid,
                // so the end segments are extrapolated.
                int Idx = GetIdxAtPos(APos, false);
                if (Idx == 0)
                {
                    Idx += 1;
                }
                else if (Idx == this.Count)
                {
                    Idx -= 1;
                }
                // P1 to P2 is a vertical line at APos. Its Y values only fix its direction, since
                // the intersection below treats lines as infinite.
                RPoint P1 = new RPoint();
                P1.X = APos;
                P1.Y = 0;
                var P2 = new RPoint();
                P2.X = APos;
                P2.Y = 1000;
                var P3 = new RPoint();
                var P4 = new RPoint();
                RPoint P5 = new RPoint();

                P3.X = this[Idx - 1].Pos;
                P3.Y = this[Idx - 1].Lower;
                P4.X = this[Idx - 0].Pos;
                P4.Y = this[Idx - 0].Lower;
                // Passing true makes the range check pass for any crossing, so a position beyond
                // the segment still gets an extrapolated level. The return value is not used.
                Intersection(P1, P2, P3, P4, ref P5, true);
                LowerLevel = P5.Y;

                P3.X = this[Idx - 1].Pos;
                P3.Y = this[Idx - 1].Upper1;
                P4.X = this[Idx - 0].Pos;
                P4.Y = this[Idx - 0].Upper1;
                Intersection(P1, P2, P3, P4, ref P5, true);
                UpperLevel1 = P5.Y;

                P3.X = this[Idx - 1].Pos;
                P3.Y = this[Idx - 1].Upper2;
                P4.X = this[Idx - 0].Pos;
                P4.Y = this[Idx - 0].Upper2;
                Intersection(P1, P2, P3, P4, ref P5, true);
                UpperLevel2 = P5.Y;
            }
            else
            {
                LowerLevel = 0;
                UpperLevel1 = 0;
                UpperLevel2 = 0;
            }
        }

        /// <summary>
        /// When Endpoint is set, this first looks for a point whose Pos equals APos exactly and
        /// returns its stored Lower level. With duplicate positions, such as a step in the grade,
        /// Left takes the last matching point and the other side takes the first. Without a match,
        /// or when Endpoint is false, it interpolates through GetLevelsAtPos.
        /// </summary>
        public double GetLowerLevelAtPos(double APos, bool Left, bool Endpoint)
        {
            double ret = 0;
            double lower = 0, upper1 = 0, upper2 = 0;
            bool fnd = false;
            if (Endpoint)
            {
                fnd = false;
                if (Left)
                {
                    // There is no break here, so later matches overwrite earlier ones and the last
                    // point at APos wins.
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (this[i].Pos == APos)
                        {
                            ret = this[i].Lower;
                            fnd = true;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        // The fnd guard stops after the first match, so the earliest point at APos
                        // wins.
                        if (!fnd)
                        {
                            if (this[i].Pos == APos)
                            {
                                ret = this[i].Lower;
                                fnd = true;
                            }
                        }
                    }
                }
            }
            // This also runs when Endpoint was requested but no point sits exactly at APos.
            if ((!Endpoint) || (!fnd))
            {
                GetLevelsAtPos(APos, ref lower, ref upper1, ref upper2);
                ret = lower;
            }
            return ret;
        }

        /// <summary>
        /// Follows the same exact-match and fallback rules as GetLowerLevelAtPos, but reads Upper1.
        /// </summary>
        public double GetUpperLevel1AtPos(double APos, bool Left, bool Endpoint)
        {
            double ret = 0;
            double lower = 0, upper1 = 0, upper2 = 0;
            bool fnd = false;
            if (Endpoint)
            {
                fnd = false;
                if (Left)
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (this[i].Pos == APos)
                        {
                            ret = this[i].Upper1;
                            fnd = true;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (!fnd)
                        {
                            if (this[i].Pos == APos)
                            {
                                ret = this[i].Upper1;
                                fnd = true;
                            }
                        }
                    }
                }
            }
            if ((!Endpoint) || (!fnd))
            {
                GetLevelsAtPos(APos, ref lower, ref upper1, ref upper2);
                ret = upper1;
            }
            return ret;
        }

        /// <summary>
        /// Follows the same exact-match and fallback rules as GetLowerLevelAtPos, but reads Upper2.
        /// </summary>
        public double GetUpperLevel2AtPos(double APos, bool Left, bool Endpoint)
        {
            double ret = 0;
            double lower = 0, upper1 = 0, upper2 = 0;
            bool fnd = false;
            if (Endpoint)
            {
                fnd = false;
                if (Left)
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (this[i].Pos == APos)
                        {
                            ret = this[i].Upper2;
                            fnd = true;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        if (!fnd)
                        {
                            if (this[i].Pos == APos)
                            {
                                ret = this[i].Upper2;
                                fnd = true;
                            }
                        }
                    }
                }
            }
            if ((!Endpoint) || (!fnd))
            {
                GetLevelsAtPos(APos, ref lower, ref upper1, ref upper2);
                ret = upper2;
            }
            return ret;
        }
    }

    /// <summary>
    /// One point on a grade line. GradeLine here reads only Pos, Lower, Upper1 and Upper2. The
    /// other fields are stored but not used by this code.
    /// </summary>
    public struct SoilGrade
    {
        public double Pos;
        public double Lower;
        public double Upper1;
        public double Upper2;
        public double BackSlope;
        public double DeadLoad;
        public double LiveLoad;
        public double DeadDist;
        public double LiveDist;
        public double ToeSlope;
        public double ToeOffset;

        public SoilGrade(double aPos, double aLower, double aUpper1, double aUpper2, double aBackSlope, double aDeadLoad, double aLiveLoad, double aDeadDist, double aLiveDist, double aToeSlope, double aToeOffset)
        {
            Pos = aPos;
            Lower = aLower;
            Upper1 = aUpper1;
            Upper2 = aUpper2;
            BackSlope = aBackSlope;
            DeadLoad = aDeadLoad;
            LiveLoad = aLiveLoad;
            DeadDist = aDeadDist;
            LiveDist = aLiveDist;
            ToeSlope = aToeSlope;
            ToeOffset = aToeOffset;
        }
    }

    public enum PLFLoadCase
    {
        plfCaseA,
        plfCaseB,
        plfCaseC
    }

    public enum PLFRTALoadCase
    {
        plfRtaCaseA,
        plfRtaCaseB,
        plfRtaCaseC,
        plfRtaCaseD,
        plfRtaCaseE,
        plfRtaCaseF
    }

    public enum GravityType
    {
        Normal,
        Nofines
    }

    /// <summary>
    /// Numeric fields default to zero. The polygons and formulas are created for each instance, so
    /// a new Unit never holds null in those fields.
    /// </summary>
    public class Unit
    {
        public string Name;
        public string Desc;
        public int ID = 0;
        public double Cost = 0;
        public double Density = 0;
        public double Height = 0;
        public double Weight = 0;
        public double Length = 0;
        public double Mass = 0;
        public double SetBack = 0;
        public double SetBackAngle = 0;
        public double Width = 0;
        public double I_Width = 0;
        public double I_Height = 0;
        public double I_Length = 0;
        public double InVol = 0;
        public int Color = 0;

        public Polygon outline = new Polygon();
        public Polygon hole = new Polygon();
        public Polygon grid = new Polygon();

        public Formula ShearP = new Formula();
        public Formula ShearD = new Formula();
    }

    public class UnitList : List<Unit>
    {

    }

    public class UnitGroups : List<UnitGroup>
    {
        /// <summary>
        /// Linear search that returns the first group with a matching ID, or null when there is
        /// none.
        /// </summary>
        public UnitGroup FindById(int id)
        {
            foreach (UnitGroup g in this)
            {
                if (g.ID == id)
                    return g;
            }
            return null;
        }
    }

    /// <summary>
    /// A group is both a list of units and the holder of four separate Unit references. The code
    /// does not require those references to be members of the list.
    /// </summary>
    public class UnitGroup : List<Unit>
    {
        public string Name;
        public string Desc;
        public int ID = 0;
        public Unit Full;
        public Unit Half;
        public Unit Cap;
        public Unit Fnd;

        public Unit FindByID(int ID)
        {
            // Returns the first matching unit, or null because Unit is a class.
            return this.Where(x => x.ID == ID).FirstOrDefault();
        }
    }

    public enum PanelType
    {
        Wall,
        Abutment
    }

	/// <summary>
	/// A plain pair of doubles. As a struct, both values default to 0 until they are set.
	/// </summary>
	public struct MinMaxDbl
	{
		public double MaxValue;
		public double MinValue;
	}
}
