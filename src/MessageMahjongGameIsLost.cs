/*
 * No data; Create returns one shared static instance rather than allocating a new one.
 */
using UnityEngine;

public class MessageMahjongGameIsLost : IMessage
{
	private MessageMahjongGameIsLost()
	{
	}
	
	static private MessageMahjongGameIsLost instance = new MessageMahjongGameIsLost();
	
	static public MessageMahjongGameIsLost Create()
	{
		return instance;
	}
}
