using UnityEngine;
using System.Collections.Generic;

//===================================
// ItemTable
//-----------------------------------

/// <summary>
/// An item held in the inventory, an equipment slot or the shop. idx 0 is empty; while an
/// inventory item is dragged the lobby adds 1000 to idx, and copy takes it off again.
/// </summary>
public class ItemSlot {
	public int			idx;
	public int			Lv				= 1;
	public int[]		optype			= new int[3];
	public int[]		opvalue			= new int[3];

	public static ItemSlot create(int idx) {
		ItemSlot	_slot	= new ItemSlot();
		_slot.idx			= idx;
		return _slot;
	}

	public void empty() {
		idx			= 0;
		Lv			= 1;
		empty_option();
	}

	public void empty_option() {
		for(int _idx = 0; _idx < 3; _idx++) {
			optype[_idx]	= 0;
			opvalue[_idx]	= 0;
		}
	}

	public void copy(ItemSlot source) {
		idx			= (source.idx >= 1000) ? source.idx - 1000 : source.idx;
		Lv			= source.Lv;

		for(int _idx = 0; _idx < 3; _idx++) {
			optype[_idx]	= source.optype[_idx];
			opvalue[_idx]	= source.opvalue[_idx];
		}
	}
}

public class aItem {
	public int			idx;
	public int			kind;
	public int			rank;
	public int			cls;
	public string		image;
	public int			chp;
	public int			atk;
	public int			def;
	public int			price;

	/// <summary>
	/// Each level adds half the base price again; magic options double it.
	/// </summary>
	public int get_buyprice(ItemSlot slot) {
		int	_price		= define.Instance.get_price(price, price / 2, slot.Lv, 4);
		if ( slot.opvalue[0] > 0 )
			_price		*= 2;

		return _price;
	}

	public int get_sellprice(ItemSlot slot) {
		return get_buyprice(slot) / 4;
	}

	public int get_upgradeprice(ItemSlot slot) {
		return define.Instance.get_price(price / 2, price / 2, slot.Lv, 3);
	}

	// Each level above 1 adds a fifth of the base value.
	public int get_atk(int Lv) {
		return atk * (Lv + 4) / 5;
	}

	public int get_def(int Lv) {
		return def * (Lv + 4) / 5;
	}

	public int get_mainpoint(int Lv) {
		return (def > 0) ? get_def(Lv) : get_atk(Lv);
	}
}

public class ItemData {
	public static List<aItem>	arrays		= new List<aItem>();

	public static void initialize() {
		// Loads only once.
		if ( arrays.Count > 0 ) return;

		TextAsset bindata		= Resources.Load("data/item") as TextAsset;
		string[,] grid			= CSVReader.SplitCsvGrid(bindata.text);
		int	_gridSizeY			= grid.GetUpperBound(1) - 1;

		for (int y = 1; y < _gridSizeY; y++)
		{
			aItem	_ci			= new aItem();
			_ci.idx				= int.Parse(grid[0,y]);
			_ci.kind			= int.Parse(grid[1,y]);
			_ci.rank			= int.Parse(grid[2,y]);
			_ci.cls				= int.Parse(grid[3,y]);
			_ci.image			= grid[4,y];
			_ci.chp				= int.Parse(grid[5,y]);
			_ci.atk				= int.Parse(grid[6,y]);
			_ci.def				= int.Parse(grid[7,y]);
			_ci.price			= int.Parse(grid[8,y]);

			arrays.Add(_ci);
		}

		grid					= null;
	}
}
