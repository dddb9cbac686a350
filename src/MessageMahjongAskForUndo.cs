/*
 * No fields; Create returns one static instance, so no object is allocated per send.
 */
using UnityEngine;

public class MessageMahjongAskForUndo : IMessage
{
	private MessageMahjongAskForUndo()
	{
	}
	
	static private MessageMahjongAskForUndo instance = new MessageMahjongAskForUndo();
	
	static public MessageMahjongAskForUndo Create()
	{
		return instance;
	}
}
