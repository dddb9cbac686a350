/*
 * Empty message; Create returns one shared instance, so no allocation happens per send.
 */
using UnityEngine;

public class MessageMahjongUpdateTilesUV : IMessage
{
	private MessageMahjongUpdateTilesUV()
	{
	}
	
	static private MessageMahjongUpdateTilesUV instance = new MessageMahjongUpdateTilesUV();
	
	static public MessageMahjongUpdateTilesUV Create()
	{
		return instance;
	}
}
