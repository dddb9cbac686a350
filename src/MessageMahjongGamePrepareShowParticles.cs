/*
 * Message without fields; Create returns the one static instance, so sending it allocates nothing.
 */
using UnityEngine;

public class MessageMahjongGamePrepareShowParticles : IMessage
{
	private MessageMahjongGamePrepareShowParticles()
	{
	}
	
	static private MessageMahjongGamePrepareShowParticles instance = new MessageMahjongGamePrepareShowParticles();
	
	static public MessageMahjongGamePrepareShowParticles Create()
	{
		return instance;
	}
}
