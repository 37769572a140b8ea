using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

//===================================
// RegenTable
//-----------------------------------

/// <summary>
/// An area of a world map. parentno and childno are 1-based waves (waveno + 1); parentno 0 is
/// open from the start. attribute 0 battle, 1 link to the previous world, 2 link to the next.
/// </summary>
public class aArea {
	public int			waveno;
	public int			parentno;
	public int[]		childno;
	public int			attribute;
	public int			eventno;
	public int			clear;

	public bool isclear_parent(int world) {
		return ( parentno == 0 || define._waveclear[world * 30 + parentno - 1] > 0 );
	}

	public bool noclear_child(int world) {
		foreach (int _child in childno) {
			if ( define._waveclear[world * 30 + _child - 1] > 0 )
				return false;
		}
		return true;
	}
}

public class RegenData {
	public int			landno;
	public int			bossidnr;
	public List<int>	warsno			= new List<int>();
	public int			awardcoin;
	public int			awardcatnip;
	public float		hardness;
	public int			shoprank;
	public List<aArea>	areas			= new List<aArea>();
	public int			wavecount;

	// One row an area: world, wave, parent, children, attribute, event, boss, battles, coin,
	// catnip, hardness, shoprank. Lists are separated by underscores.
	string[,] load_grid() {
		TextAsset bindata		= Resources.Load("data/regen") as TextAsset;
		return CSVReader.SplitCsvGrid(bindata.text);
	}

	int[] split_numbers(string text) {
		if ( text.Length == 0 )
			return new int[0];

		string[]	_swords	= define.Instance.split_string("_", text);
		int[]		_values	= new int[_swords.Length];
		for(int i = 0; i < _swords.Length; i++) {
			_values[i]		= int.Parse(_swords[i]);
		}
		return _values;
	}

	public void read_regen(int world, int wave) {
		string[,] grid			= load_grid();
		int	_gridSizeY			= grid.GetUpperBound(1) - 1;

		for (int y = 1; y < _gridSizeY; y++)
		{
			if ( int.Parse(grid[0,y]) != world || int.Parse(grid[1,y]) != wave )
				continue;

			landno				= world;
			bossidnr			= int.Parse(grid[6,y]);
			warsno				= new List<int>(split_numbers(grid[7,y]));
			awardcoin			= int.Parse(grid[8,y]);
			awardcatnip			= int.Parse(grid[9,y]);
			hardness			= float.Parse(grid[10,y], CultureInfo.InvariantCulture);
			shoprank			= int.Parse(grid[11,y]);
			break;
		}

		grid					= null;
	}

	public void read_areainfo(int world) {
		string[,] grid			= load_grid();
		int	_gridSizeY			= grid.GetUpperBound(1) - 1;

		areas.Clear();
		for (int y = 1; y < _gridSizeY; y++)
		{
			if ( int.Parse(grid[0,y]) != world )
				continue;

			aArea	_ca			= new aArea();
			_ca.waveno			= int.Parse(grid[1,y]);
			_ca.parentno		= int.Parse(grid[2,y]);
			_ca.childno			= split_numbers(grid[3,y]);
			_ca.attribute		= int.Parse(grid[4,y]);
			_ca.eventno			= int.Parse(grid[5,y]);
			areas.Add(_ca);
		}
		wavecount				= areas.Count;

		grid					= null;
	}
}
