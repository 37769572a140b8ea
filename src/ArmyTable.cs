/*
 * Loads the army table from the data/army CSV text asset into the static arrays list, one aArmy
 * per data row, and answers hit point, attack and defence lookups by list position. initialize
 * reads only while the list is still empty, so later calls keep the first load. The getters must
 * come after it, since they index the list directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

//===================================
// ArmyTable
//-----------------------------------

public class aArmy {
	public int			idx;
	public int			weapon;
	public int			armor;
	public int			shield;
	public int			accessory;
	public int[]		skill			= new int[11];
	public int			cost;
	/// <summary>
	/// 0 melee, 1 healer, 2 ranged.
	/// </summary>
	public int			atype;
	public float		range;
	public float		speed;
	public int			chp;
	public int			atk;
	public int			def;
}

public class ArmyData {
	public static List<aArmy>	arrays		= new List<aArmy>();

	public static void initialize() {
		// Loads only once.
		if ( arrays.Count > 0 ) return;

		TextAsset bindata		= Resources.Load("data/army") as TextAsset;
		string[,] grid			= CSVReader.SplitCsvGrid(bindata.text);
		// Rows 1 up to _gridSizeY - 1 are read: with an upper bound of 10, the loop reads rows 1
		// to 8 and skips row 0 and rows 9 and 10.
		int	_gridSizeY			= grid.GetUpperBound(1) - 1;

		for (int y = 1; y < _gridSizeY; y++)
		{
			aArmy	_ca			= new aArmy();
			_ca.idx				= int.Parse(grid[0,y]);
			_ca.weapon			= int.Parse(grid[1,y]);
			_ca.armor			= int.Parse(grid[2,y]);
			_ca.shield			= int.Parse(grid[3,y]);
			_ca.accessory		= int.Parse(grid[4,y]);

			// The 11 skill slots, separated by underscores.
			string[]	_sskill	= define.Instance.split_string("_", grid[5,y]);
			// Slots beyond the parts that split_string returns stay 0.
			for(int i = 0; i < _sskill.Length; i++) {
				_ca.skill[i]	= int.Parse(_sskill[i]);
			}
			_ca.cost			= int.Parse(grid[6,y]);
			_ca.atype			= int.Parse(grid[7,y]);
			_ca.range			= float.Parse(grid[8,y], CultureInfo.InvariantCulture);
			_ca.speed			= float.Parse(grid[9,y], CultureInfo.InvariantCulture);
			_ca.chp				= int.Parse(grid[10,y]);
			_ca.atk				= int.Parse(grid[11,y]);
			_ca.def				= int.Parse(grid[12,y]);

			arrays.Add(_ca);
		}

		grid					= null;
	}

	public static int getchp(int hero) {
		return arrays[hero].chp;
	}

	public static int getatt(int hero) {
		return arrays[hero].atk;
	}

	public static int getdef(int hero) {
		return arrays[hero].def;
	}
}
