/*
 * Holds two tile numbers; Create writes both onto the one shared static instance, replacing
 * whatever an earlier call stored.
 */
using UnityEngine;

public class MessageMahjongEventNewAssociation : IMessage
{
	public int tile1;
	public int tile2;
	
	private MessageMahjongEventNewAssociation()
	{
	}
	
	static private MessageMahjongEventNewAssociation instance = new MessageMahjongEventNewAssociation();
	
	static public MessageMahjongEventNewAssociation Create(int p_tile1, int p_tile2)
	{
		instance.tile1 = p_tile1;
		instance.tile2 = p_tile2;
		return instance;
	}
}
