using System.Collections.Generic;

//===================================
// CSVReader
//-----------------------------------

public class CSVReader {

	/// <summary>
	/// Returns the cells as [column,row]. The row size is the line count + 1, so with a trailing
	/// newline the table loaders' `y < GetUpperBound(1) - 1` reads every data row.
	/// </summary>
	public static string[,] SplitCsvGrid(string text) {
		string[]	_lines		= text.Split('\n');
		List<string[]>	_rows	= new List<string[]>();
		int			_width		= 0;

		foreach (string _line in _lines) {
			string[]	_cells	= SplitCsvLine(_line.TrimEnd('\r'));
			if ( _cells.Length > _width )
				_width	= _cells.Length;
			_rows.Add(_cells);
		}

		string[,]	grid		= new string[_width, _lines.Length + 1];
		for (int y = 0; y < _rows.Count; y++) {
			for (int x = 0; x < _rows[y].Length; x++) {
				grid[x,y]		= _rows[y][x];
			}
		}
		return grid;
	}

	/// <summary>
	/// Splits at commas. A double-quoted field may hold commas, and "" inside it is one quote.
	/// </summary>
	static string[] SplitCsvLine(string line) {
		List<string>	_cells	= new List<string>();
		System.Text.StringBuilder	_cell	= new System.Text.StringBuilder();
		bool		_quoted		= false;

		for (int i = 0; i < line.Length; i++) {
			char	c			= line[i];
			if ( _quoted ) {
				if ( c == '"' && i + 1 < line.Length && line[i+1] == '"' ) {
					_cell.Append('"');
					i++;
				}
				else if ( c == '"' )
					_quoted		= false;
				else
					_cell.Append(c);
			}
			else if ( c == '"' )
				_quoted			= true;
			else if ( c == ',' ) {
				_cells.Add(_cell.ToString());
				_cell.Length	= 0;
			}
			else
				_cell.Append(c);
		}
		if ( line.Length > 0 )
			_cells.Add(_cell.ToString());

		return _cells.ToArray();
	}
}
