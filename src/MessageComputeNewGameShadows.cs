/*
 * A message with no data; Create hands back the one shared static instance, allocating nothing per
 * send.
 */
using UnityEngine;

public class MessageComputeNewGameShadows : IMessage
{
	private MessageComputeNewGameShadows()
	{
	}
	
	static private MessageComputeNewGameShadows instance = new MessageComputeNewGameShadows();
	
	static public MessageComputeNewGameShadows Create()
	{
		return instance;
	}
}
