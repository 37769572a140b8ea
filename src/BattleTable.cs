using UnityEngine;
using System.Collections.Generic;

//===================================
// BattleTable
//-----------------------------------

public class aBattle {
	/// <summary>
	/// Monster kinds in spawn order. A battle removes them as they come out.
	/// </summary>
	public List<int>	mobs			= new List<int>();
	public int			maxno;
	public int			isturn;
}

public class BattleData {
	public static List<aBattle>	arrays		= new List<aBattle>();

	public static void initialize() {
		// Reloads on every call: a battle empties the lists it used.
		arrays.Clear();

		TextAsset bindata		= Resources.Load("data/battle") as TextAsset;
		string[,] grid			= CSVReader.SplitCsvGrid(bindata.text);
		int	_gridSizeY			= grid.GetUpperBound(1) - 1;

		for (int y = 1; y < _gridSizeY; y++)
		{
			aBattle	_cb			= new aBattle();
			_cb.maxno			= int.Parse(grid[1,y]);

			string[]	_smobs	= define.Instance.split_string("_", grid[2,y]);
			for(int i = 0; i < _smobs.Length; i++) {
				_cb.mobs.Add(int.Parse(_smobs[i]));
			}

			arrays.Add(_cb);
		}

		grid					= null;
	}
}
