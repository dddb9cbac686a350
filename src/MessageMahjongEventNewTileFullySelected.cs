/*
 * Carries one tile number; Create writes it onto one static instance shared by all callers and
 * returns that instance.
 */
using UnityEngine;

public class MessageMahjongEventNewTileFullySelected : IMessage
{
	public int tile;
	
	private MessageMahjongEventNewTileFullySelected()
	{
	}
	
	static private MessageMahjongEventNewTileFullySelected instance = new MessageMahjongEventNewTileFullySelected();
	
	static public MessageMahjongEventNewTileFullySelected Create(int p_tile)
	{
		instance.tile = p_tile;
		return instance;
	}
}
