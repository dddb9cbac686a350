/*
 * Carries two tile numbers; Create sets both on one shared static instance and returns it,
 * overwriting the previous pair.
 */
using UnityEngine;

public class MessageMahjongEventNewUndo : IMessage
{
	public int tile1;
	public int tile2;
	
	private MessageMahjongEventNewUndo()
	{
	}
	
	static private MessageMahjongEventNewUndo instance = new MessageMahjongEventNewUndo();
	
	static public MessageMahjongEventNewUndo Create(int p_tile1, int p_tile2)
	{
		instance.tile1 = p_tile1;
		instance.tile2 = p_tile2;
		return instance;
	}
}
