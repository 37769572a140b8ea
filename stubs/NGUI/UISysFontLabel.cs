// Stand-in for the SysFont plug-in's NGUI label: it keeps its text and font size; nothing is drawn.
// Written from the game's calls; not the plug-in's code.
public class UISysFontLabel : UIWidget
{
	public string Text;
	public int FontSize;
}
