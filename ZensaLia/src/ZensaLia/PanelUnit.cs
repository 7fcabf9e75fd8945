/*
 * Represents one course of a panel, tied to its wall unit and optional grid by ID, and reports
 * where it sits among the panel's units. The ID setters resolve objects through the owning Panel,
 * its WallingGroup and the Project's Grids, so Panel must be set before them, which the
 * constructor does.
 */
using System.Collections.Generic;

namespace ZensaLia
{
    public class PanelUnit
    {
        public Panel Panel;
        int _UnitID;
        int _GridID;

        public bool GridPresent, GridLocked;
        public double GridLength;
        Grid _Grid;
        Unit _WallUnit;
        public TNcmaCalc CalculatedNCMA;

        /// <summary>
        /// Setting UnitID looks the unit up in the panel's WallingGroup and setting WallUnit copies
        /// its ID, so the two stay in step; GridID and Grid work the same way with Project.Grids.
        /// </summary>
        public int UnitID
        {
            get
            {
                return _UnitID;
            }
            set
            {
                _WallUnit = this.Panel.WallingGroup.FindByID(value);
                _UnitID = value;
            }
        }
        public int GridID
        {
            get
            {
                return _GridID;
            }
            set
            {
                _Grid = this.Panel.Project.Grids.FindByID(value);
                _GridID = value;
            }
        }
        public Grid Grid
        {
            get
            {
                return _Grid;
            }
            set
            {
                _Grid = value;
                _GridID = value.ID;
            }
        }
        public Unit WallUnit
        {
            get
            {
                return _WallUnit;
            }
            set
            {
                _WallUnit = value;
                _UnitID = _WallUnit.ID;
            }
        }
        /// <summary>
        /// Sums the heights of the units listed before this one, the level this course sits at.
        /// Example: three units 200 high give the third one 400.
        /// </summary>
        public double RftHeight
        {
            get
            {
                double result = 0;
                for (int i = 0; i < this.Panel.Units.Count; i++)
                {
                    if (this.Panel.Units[i] == this) break;
                    else
                    {
                        result = result + this.Panel.Units[i].WallUnit.Height;
                    }
                }
                return result;
            }
        }


        /// <summary>
        /// Returns Units.Count when the unit is not in the list.
        /// </summary>
        public int UnitIndex()
        { 
            int result = 0;
            foreach (PanelUnit a in Panel.Units)
            {
                if (this == a) return result;
                result++;
            }
            return result;
        }
        /// <summary>
        /// True when this unit has a grid and no unit after it does.
        /// </summary>
        public bool IsTopGrid()
        {
            if (!GridPresent) return false;
            else
            {
                int Flag = 0;
                foreach (PanelUnit panelUnit in Panel.Units)
                {
                    if ((Flag == 1) && (panelUnit.GridPresent)) return false;
                    if (panelUnit == this) Flag = 1;
                }
                return true;
            }
        }
        /// <summary>
        /// True when this unit has a grid and no unit before it does.
        /// </summary>
        public bool IsBotGrid()
        {
            if (!GridPresent) return false;
            else
            {
                foreach (PanelUnit panelUnit in Panel.Units)
                {
                    if ((panelUnit.GridPresent == true) && (panelUnit != this)) return false;
                    if (panelUnit == this) break;
                }
                return true;
            }
        }
        /// <summary>
        /// Needs a non-empty Units list.
        /// </summary>
        public bool IsTopUnit()
        {
            return (Panel.Units[Panel.Units.Count - 1] == this);
        }
        public bool IsBotUnit()
        {
            return (Panel.Units[0] == this);
        }

        public PanelUnit(Panel aPanel)
        {
            this.Panel = aPanel;
            CalculatedNCMA = new TNcmaCalc(this);
        }
    }

    public class PanelUnits : List<PanelUnit>
    {
        public Panel Panel;
        public PanelUnits(Panel aPanel)
        {
            this.Panel = aPanel;
        }
    }
}
