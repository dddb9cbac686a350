/*
 * Carries nothing; Create returns a single static instance instead of allocating one per send.
 */
using UnityEngine;

public class MessageMahjongGridReadyToBePlayed : IMessage
{
	private MessageMahjongGridReadyToBePlayed()
	{
	}
	
	static private MessageMahjongGridReadyToBePlayed instance = new MessageMahjongGridReadyToBePlayed();
	
	static public MessageMahjongGridReadyToBePlayed Create()
	{
		return instance;
	}
}
