/*
 * Field-free message; Create returns a single static instance, so repeated sends allocate no new
 * objects.
 */
using UnityEngine;

public class MessageMahjongGameIsBeingShuffled : IMessage
{
	private MessageMahjongGameIsBeingShuffled()
	{
	}
	
	static private MessageMahjongGameIsBeingShuffled instance = new MessageMahjongGameIsBeingShuffled();
	
	static public MessageMahjongGameIsBeingShuffled Create()
	{
		return instance;
	}
}
