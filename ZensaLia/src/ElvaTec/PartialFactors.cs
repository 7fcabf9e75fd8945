/*
 * Evaluates piecewise-linear curves, one row of intercepts and slope angles per wall unit. A
 * Formula lists the rows; SetUnit or the ActiveEntry setter picks one, and GetValue, X1 and x2 all
 * read it through ActiveEntry. The curve rises from yInt1 at angle m1, switches where it meets a
 * second line through yInt2 at angle m2, and stays flat at yInt3 once that line reaches it.
 * Degenerate rows and caught exceptions give 0 instead of a division by zero.
 */
using System;
using System.Collections.Generic;

namespace ElvaTec
{
    public class AnalysisList : List<KeyValuePair<string, bool>>
    {
    }

    public struct FormulaEntry
    {
        public string BS;
        public int GridID;
        public int UnitID;
        public double yInt1, yInt2, yInt3, m1, m2;
        public FormulaEntry(String aBs, int aGridID, int aUnitId, double ayInt1, double ayInt2, double ayInt3, double am1, double am2)
        {
            BS = aBs;
            GridID = aGridID;
            UnitID = aUnitId;
            yInt1 = ayInt1; yInt2 = ayInt2; yInt3 = ayInt3; m1 = am1; m2 = am2;
        }
    }
    /// <summary>
    /// EntryId starts at 0, so the first row is active until another is chosen; ActiveEntry indexes
    /// the list directly and needs more than EntryId rows.
    /// </summary>
    public class Formula : List<FormulaEntry>
    {
        public double WW;
        public bool UnitUnit;
        public int EntryId;
        /// <summary>
        /// Picks the first row with a matching UnitID; with no match EntryId keeps its previous
        /// value.
        /// </summary>
        public void SetUnit(int ID)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].UnitID == ID)
                {
                    EntryId = i;
                    break;
                }
            }
        }
        public FormulaEntry ActiveEntry
        {
            get
            {
                return this[EntryId];
            }
            set
            {
                // IndexOf compares the struct field by field; a value not in the list sets EntryId
                // to -1.
                EntryId = this.IndexOf(value);
            }
        }
        /// <summary>
        /// Meeting point of the two lines: tan(m1)·X + yInt1 = tan(m2)·X + yInt2 gives X = (yInt2 −
        /// yInt1) / (tan m1 − tan m2), angles in degrees; parallel lines or equal intercepts give
        /// 0.
        /// </summary>
        private double X1()
        {
            double result;
            try
            {
                if ((Math.Tan(ActiveEntry.m1 * (Math.PI / 180.0)) - Math.Tan(ActiveEntry.m2 * (Math.PI / 180.0))) == 0.0)
                {
                    result = 0;
                }
                else if ((ActiveEntry.m1 == ActiveEntry.m2) || (ActiveEntry.yInt2 == ActiveEntry.yInt1))
                {
                    result = 0;
                }
                else
                {

                    result = ((ActiveEntry.yInt2) - (ActiveEntry.yInt1)) / (Math.Tan(ActiveEntry.m1 * (Math.PI / 180.0)) - Math.Tan(ActiveEntry.m2 * (Math.PI / 180.0)));
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Where the second line reaches yInt3: X = (yInt3 − yInt2) / tan m2, or 0 when yInt2 is 0,
        /// yInt3 equals yInt2 or m2 is flat.
        /// </summary>
        private double x2()
        {
            double result;
            try
            {
                if ((0.0 == ActiveEntry.yInt2))
                {
                    result = 0;
                }
                else if ((ActiveEntry.yInt3 == ActiveEntry.yInt2))
                {
                    result = 0;
                }
                else if ((Math.Tan(ActiveEntry.m2 * (Math.PI / 180.0)) == 0.0))
                {
                    result = 0;
                }
                else
                {
                    result = ((ActiveEntry.yInt3) - (ActiveEntry.yInt2)) / Math.Tan(ActiveEntry.m2 * (Math.PI / 180.0));
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }
        public double GetValue(double X)
        {
            double res;
            double a = 0.0;
            double b = 0.0;
            // Example: yInt1 10, yInt2 20, yInt3 40, m1 45° (tangent 1) and m2 with tangent 0.5
            // give X1 = 10 / 0.5 = 20 and x2 = 20 / 0.5 = 40, so X 10 yields 20, X 30 yields
            // 0.5·30 + 20 = 35 and X 50 yields 40.
            if ((X <= 0.0))
            {
                res = ActiveEntry.yInt1;
            }
            else if (((ActiveEntry.yInt1 == 0.0) && (ActiveEntry.yInt3 == 0.0)))
            {
                res = 0;
            }
            else
            {
                try
                {
                    if (((X >= 0.0) && (X <= X1())))
                    {
                        a = ActiveEntry.m1;
                        b = ActiveEntry.yInt1;
                    }
                    else if (((X > X1()) && (X <= x2())))
                    {
                        a = ActiveEntry.m2;
                        b = ActiveEntry.yInt2;
                    }
                    else if ((X > x2()))
                    {
                        a = 0.0;
                        b = ActiveEntry.yInt3;
                    }
                    if ((a == 0.0))
                    {
                        res = b;
                    }
                    else
                    {
                        res = Math.Tan(a * (Math.PI / 180.0)) * X + b;
                    }
                }
                catch
                {
                    res = 0;
                }
            }
            return res;
        }
    }
}
