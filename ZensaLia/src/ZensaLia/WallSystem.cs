/*
 * Describes a walling system catalogue: a system holds units, unit groups and grid manufacturers,
 * each manufacturer holds grid groups, and each group lists grids with their factors and four
 * curves. The getById methods return the first item with a matching ID and throw
 * InvalidOperationException when none matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZensaLia
{
    public class WallSystem
    {
        public string Name = "";
        public string Desc = "";
        public int ID = -1;
        public string CalcPluginName = "";
        public string DiagPluginName = "";
        public string IconName = "";
        public double VS = 0;
        public UnitList UnitList = new UnitList();
        public GridMfts GridMfts = new GridMfts();
        public UnitGroups UnitGroups = new UnitGroups();
    }
    public class WallingSystems : List<WallSystem>
    {
    }

    public class GridMfts : List<GridMft>
    {
        public GridMft getById(int ID)
        {
            return this.Where(x => x.ID == ID).First();
        }
    }
    public class GridMft
    {
        public int ID;
        public string Name;
        public string Desc;
        public GridGroups GridGroups = new GridGroups();
    }

    public class GridGroups : List<GridGroup>
    {
        public GridGroup getById(int ID)
        {
            return this.Where(x => x.ID == ID).First();
        }
    }
    public class GridGroup
    {
        public int ID;
        public string Name;
        public string Desc;
        public GridList GridList = new GridList();
    }
    public class GridList : List<Grid>
    {
        public Grid getById(int ID)
        {
            return this.Where(x => x.ID == ID).First();
        }
    }    
    /// <summary>
    /// Panel and TNcmaCalc evaluate ConnU and ConnS for connection values, selecting the active row
    /// per unit.
    /// </summary>
    public class Grid
    {
        public int ID;
        public string Name;
        public string Desc;
        public double TB;
        public string Calcs;
        public double Cost;
        public int Rollindex;
        public bool TConnInclMass;        
        public bool Enabled;

        public ElvaTec.FactorList Factors = new ElvaTec.FactorList();
        public ElvaTec.Formula ConnU = new ElvaTec.Formula();
        public ElvaTec.Formula ConnS = new ElvaTec.Formula();
        public ElvaTec.Formula ShearP = new ElvaTec.Formula();
        public ElvaTec.Formula ShearD = new ElvaTec.Formula();                
    }
}
