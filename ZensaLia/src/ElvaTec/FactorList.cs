/*
 * Keeps named factors, each a minimum, value and maximum, in a list searched by exact name.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElvaTec
{
    public class FactorList : List<Factor>
    {
        public Factor GetFactor(string aName)
        {
            // Duplicate names return the first match; a missing name returns default(Factor), with
            // Name null and every number zero.
            return this.Where(x => x.Name == aName).FirstOrDefault();
        }
    }
    public struct Factor
    {
        public string Name;
        public double Min;
        public double Value;
        public double Max;
        public Factor(string aName, double aMin, double aValue, double aMax)
        {
            Name = aName; Min = aMin; Value = aValue; Max = aMax;
        }
    }
}
