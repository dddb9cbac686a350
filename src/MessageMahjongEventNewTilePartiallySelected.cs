/*
 * Carries one tile number written by Create onto a single shared instance; each new call
 * overwrites the value seen by previous holders.
 */
using UnityEngine;

public class MessageMahjongEventNewTilePartiallySelected : IMessage
{
	public int tile;
	
	private MessageMahjongEventNewTilePartiallySelected()
	{
	}
	
	static private MessageMahjongEventNewTilePartiallySelected instance = new MessageMahjongEventNewTilePartiallySelected();
	
	static public MessageMahjongEventNewTilePartiallySelected Create(int p_tile)
	{
		instance.tile = p_tile;
		return instance;
	}
}
