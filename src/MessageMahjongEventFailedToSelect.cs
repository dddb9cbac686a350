/*
 * Holds one tile number; Create stores it on a single shared instance, so every call replaces the
 * previous value.
 */
using UnityEngine;

public class MessageMahjongEventFailedToSelect : IMessage
{
	public int tile;
	
	private MessageMahjongEventFailedToSelect()
	{
	}
	
	static private MessageMahjongEventFailedToSelect instance = new MessageMahjongEventFailedToSelect();
	
	static public MessageMahjongEventFailedToSelect Create(int p_tile)
	{
		instance.tile = p_tile;
		return instance;
	}
}
