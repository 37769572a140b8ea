/*
 * Loads the monster stats table from the data/mob CSV text asset into a static list once, reading
 * the same row range as ArmyData; entries are looked up by list position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

//===================================
// MobTable
//-----------------------------------

/// <summary>
/// A monster kind (prefab mNN). Below 17 common, 17 calls in 18, 20 and up bosses.
/// </summary>
public class aMob {
	public int			chp;
	public int			atk;
	public int			def;
	public float		speed;
	public float		range;
}

public class MobData {
	public static List<aMob>	arrays		= new List<aMob>();

	public static void initialize() {
		// Loads only once.
		if ( arrays.Count > 0 ) return;

		TextAsset bindata		= Resources.Load("data/mob") as TextAsset;
		string[,] grid			= CSVReader.SplitCsvGrid(bindata.text);
		int	_gridSizeY			= grid.GetUpperBound(1) - 1;

		for (int y = 1; y < _gridSizeY; y++)
		{
			aMob	_cm			= new aMob();
			// Column 0 is not read; the stats come from columns 1 to 5.
			_cm.chp				= int.Parse(grid[1,y]);
			_cm.atk				= int.Parse(grid[2,y]);
			_cm.def				= int.Parse(grid[3,y]);
			_cm.speed			= float.Parse(grid[4,y], CultureInfo.InvariantCulture);
			_cm.range			= float.Parse(grid[5,y], CultureInfo.InvariantCulture);

			arrays.Add(_cm);
		}

		grid					= null;
	}
}
