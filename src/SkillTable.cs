/*
 * Loads the skill table from a CSV resource once into a static list of aSkill entries, which
 * getskill reads by 1-based index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

//===================================
// SkillTable
//-----------------------------------

public class aSkill {
	public int			idx;
	public int			kind;
	public int			Lv;
	public float		cooltime;
	public float		runtime;
	public string		image;
	public int[]		catnip			= new int[3];
	public float[]		point			= new float[3];

	public void copy(aSkill source) {
		idx			= source.idx;
		kind		= source.kind;
		cooltime	= source.cooltime;
		image		= source.image;
		runtime		= source.runtime;

		for(int _idx = 0; _idx < 3; _idx++) {
			point[_idx]		= source.point[_idx];
			catnip[_idx]	= source.catnip[_idx];
		}
	}
	
	public float get_point() {
		// Levels are 1-based, and level 0 or below falls back to the first value, so Lv 2 reads
		// point[1].
		int	_idx	= Lv-1;
		if ( _idx < 0 )
			_idx	= 0;
		
		return point[_idx];
	}
	
	public int get_catnip(int lv) {
		// Levels above 2 give 0; levels 0 to 2 index the array directly.
		if ( lv > 2 )
			return 0;

		return catnip[lv];
	}
}

public class SkillData {
	public static List<aSkill>	arrays		= new List<aSkill>();

	public SkillData() {
	}

	public static void initialize() {
		if ( arrays.Count > 0 ) return;

		TextAsset bindata		= Resources.Load("data/skill") as TextAsset;
		string[,] grid			= CSVReader.SplitCsvGrid(bindata.text);
		// Row 0 is skipped, and the loop reads rows 1 to upper bound minus 2; for example, an
		// upper bound of 10 reads rows 1 to 8.
		int	_gridSizeY			= grid.GetUpperBound(1) - 1;

		for (int y = 1; y < _gridSizeY; y++)
		{
			aSkill	_cs			= new aSkill();
			_cs.idx				= int.Parse(grid[0,y]);
			_cs.cooltime		= float.Parse(grid[2,y], CultureInfo.InvariantCulture);
			_cs.image			= grid[3,y];
			_cs.kind			= int.Parse (grid[4,y]);
			_cs.runtime			= float.Parse(grid[5,y], CultureInfo.InvariantCulture);
			
			string[]	_swords	= define.Instance.split_string("_", grid[6,y]);
			for(int i = 0; i < _swords.Length; i++) {
				_cs.catnip[i]	= int.Parse(_swords[i]);
			}
			string[]	_sedigts = define.Instance.split_string("_", grid[7,y]);
			for(int i = 0; i < _sedigts.Length; i++) {
				// Stored as a fraction; for example, 50 becomes 0.5.
				_cs.point[i]	= float.Parse(_sedigts[i], CultureInfo.InvariantCulture) * 0.01f;
			}
			
			arrays.Add(_cs);
		}
		
		grid					= null;
	}
	

	public static aSkill getskill(int idx) {
		// An idx of 1 returns the first entry.
		return arrays[(idx-1)];
	}
}
