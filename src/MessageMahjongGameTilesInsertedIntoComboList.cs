/*
 * Carries two tile numbers; Create overwrites both on one shared static instance, so an earlier
 * reference to the message sees the latest pair.
 */
using UnityEngine;

public class MessageMahjongGameTilesInsertedIntoComboList : IMessage
{
	public int tile1;
	public int tile2;
	
	private MessageMahjongGameTilesInsertedIntoComboList()
	{
	}
	
	static private MessageMahjongGameTilesInsertedIntoComboList instance = new MessageMahjongGameTilesInsertedIntoComboList();
	
	static public MessageMahjongGameTilesInsertedIntoComboList Create(int p_tile1, int p_tile2)
	{
		instance.tile1 = p_tile1;
		instance.tile2 = p_tile2;
		return instance;
	}
}
