/*
 * Carries a pair of tile numbers; Create overwrites both fields on a single shared instance, so a
 * reference kept from an earlier call sees the new pair.
 */
using UnityEngine;

public class MessageMahjongEventNewInvalidAssociation : IMessage
{
	public int tile1;
	public int tile2;
	
	private MessageMahjongEventNewInvalidAssociation()
	{
	}
	
	static private MessageMahjongEventNewInvalidAssociation instance = new MessageMahjongEventNewInvalidAssociation();
	
	static public MessageMahjongEventNewInvalidAssociation Create(int p_tile1, int p_tile2)
	{
		instance.tile1 = p_tile1;
		instance.tile2 = p_tile2;
		return instance;
	}
}
