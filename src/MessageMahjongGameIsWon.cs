/*
 * Field-free; Create returns one shared static instance on every call.
 */
using UnityEngine;

public class MessageMahjongGameIsWon : IMessage
{
	private MessageMahjongGameIsWon()
	{
	}
	
	static private MessageMahjongGameIsWon instance = new MessageMahjongGameIsWon();
	
	static public MessageMahjongGameIsWon Create()
	{
		return instance;
	}
}
