/*
 * Works out, for one panel unit, its grid's position among the panel's grids, its tributary
 * height, the heights summed around it, and the weight of wall above it that feeds the shear and
 * connection curves. Grids are counted from the bottom over units whose GridPresent is set; the
 * pad is not among them. ACnBelowSum and ACnSum call ACn on other units' calculators.
 */
namespace ZensaLia
{
    public class TNcmaCalc
    {
        public bool cacheAcn = false;
        public double AcnVal = -1;
        /// <summary>
        /// The unit this calculator belongs to; every method reads its Panel's units.
        /// </summary>
        public PanelUnit FBlock = null;

        public TNcmaCalc(PanelUnit ABlock)
        {
            FBlock = ABlock;
        }
        /// <summary>
        /// Returns the unit holding the GridNo-th grid, counting from 0 at the bottom, or null when
        /// the panel has fewer grids.
        /// </summary>
        public PanelUnit GetGridUnit(int GridNo)
        {
            PanelUnit result = null;
            int CurGridNo = -1;
            for (int i = 0; i < FBlock.Panel.Units.Count; i++)
            {
                if (FBlock.Panel.Units[i].GridPresent)
                {
                    CurGridNo++;
                    if (CurGridNo == GridNo)
                    {
                        result = FBlock.Panel.Units[i];
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Counts grid-bearing units up to and including this one, less one: this unit's grid
        /// index, or for a unit without a grid the index of the nearest grid below, -1 when there
        /// is none.
        /// </summary>
        public int GridPos()
        {
            int result = -1;
            for (int i = 0; i < FBlock.Panel.Units.Count; i++)
            {
                if (FBlock.Panel.Units[i].GridPresent) result++;
                if (FBlock.Panel.Units[i] == FBlock) break;
            }
            return result;
        }
        /// <summary>
        /// Tributary height of this grid, halfway to the neighbouring grids. For example, grids at
        /// 0.2, 0.8 and 1.4 m give the middle grid (1.4 - 0.2) / 2 = 0.6 m.
        /// </summary>
        public double ACn()
        {
            double result;
            // A stored value is reused only while cacheAcn is true and AcnVal has been set; each
            // computation refreshes AcnVal.
            if ((cacheAcn == true) && (AcnVal != -1)) result = AcnVal;
            else
            {
                int GridPos;
                double WallHeight;
                Panel aPanel = FBlock.Panel;
                GridPos = this.GridPos();
                WallHeight = aPanel.Height / 1000;
                if (this.GridPos() != -1)
                {
                    if (GridPos == 0)
                    {
                        // The grid above is looked up among the course grids; GridCount would
                        // count the pad too.
                        if (GetGridUnit(1) != null)
                        {
                            result = (GetGridUnit(1).RftHeight / 1000 + GetGridUnit(0).RftHeight / 1000) / 2;
                        }
                        else
                        {
                            result = GetGridUnit(0).RftHeight / 1000 / 2;
                        }
                    }
                    else
                    {
                        // Middle grids span half the gap between their neighbours; the top grid
                        // takes the wall height less the midpoint to the grid below. Example:
                        // grids at 0.2 and 0.8 m in a 1.4 m wall give the top grid 1.4 − 0.5 = 0.9
                        // m.
                        if (GetGridUnit(GridPos + 1) != null)
                        {
                            result = (GetGridUnit(GridPos + 1).RftHeight / 1000 - GetGridUnit(GridPos - 1).RftHeight / 1000) / 2;
                        }
                        else
                        {
                            result = (WallHeight - ((GetGridUnit(GridPos).RftHeight / 1000 + GetGridUnit(GridPos - 1).RftHeight / 1000) / 2));
                        }
                    }
                }
                else
                {
                    result = 0;
                }
                AcnVal = result;
            }
            return result;
        }

        /// <summary>
        /// Adds ACn for each grid below this unit's grid, walking upward and stopping at the first
        /// grid at or above it.
        /// </summary>
        public double ACnBelowSum()
        {
            double result;
            int i;
            int GridPos;
            Panel aPanel = FBlock.Panel;
            result = 0;
            GridPos = this.GridPos();
            for (i = 0; i < aPanel.Units.Count; i++)
            {

                if (aPanel.Units[i].GridPresent)
                {
                    if (aPanel.Units[i].CalculatedNCMA.GridPos() < GridPos)
                    {
                        result = result + aPanel.Units[i].CalculatedNCMA.ACn();
                    }
                    else break;
                }
            }
            return result;
        }

        public double ACnSum()
        {
            double result;
            int i;
            int GridPos;
            Panel aPanel = FBlock.Panel;
            bool IsTopGrid;

            // The bottom test runs first, so a lone grid takes the bottom formula. Bottom: wall
            // height less half its ACn; top: half its ACn; others: wall height less the ACn of
            // every lower grid and half their own.
            bool IsBotGrid = (GetGridUnit(0) == FBlock);
            IsTopGrid = (GetGridUnit(aPanel.GridCount() - 1) == FBlock);

            if (IsBotGrid)
            {
                result = (aPanel.Height / 1000) - ACn() / 2;
            }
            else if (IsTopGrid)
            {
                result = ACn() / 2;
            }
            else
            {
                result = 0;
                GridPos = this.GridPos();
                for (i = 0; i < GridPos; i++)
                {
                    result = result + GetGridUnit(i).CalculatedNCMA.ACn();
                }
                result = (aPanel.Height / 1000) - (result + ACn() / 2);
            }
            return result;
        }
        /// <summary>
        /// Evaluates the wall unit's ShearD curve at the weight of wall above this unit.
        /// </summary>
        public double Shear()
        {
            return FBlock.WallUnit.ShearD.GetValue(WW());
        }

        public double Connection()
        {
            double result;
            if (FBlock.GridPresent)
            {
                // Uses whichever row of the grid's ConnU was last selected, for example by
                // Panel.PadRftConnStr.
                result = FBlock.Grid.ConnU.GetValue(WW());
            }
            else result = 0;
            return result;
        }

        /// <summary>
        /// Weight of the wall above this unit: remaining height and unit width, each divided by
        /// 1000, times density; 0 at or above the top. Example: Height 3000, RftHeight 1000, width
        /// 300, density 20 give 2 × 0.3 × 20 = 12.
        /// </summary>
        public double WW()
        {
            double result;
            if ((FBlock.Panel.Height - FBlock.RftHeight) > 0)
            {
                result = (FBlock.Panel.Height - FBlock.RftHeight) / 1000 * FBlock.WallUnit.Width / 1000 * FBlock.WallUnit.Density;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }
}
