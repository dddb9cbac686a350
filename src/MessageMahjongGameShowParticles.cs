/*
 * Holds a show flag; Create sets it on one static instance shared by every caller and returns it.
 */
using UnityEngine;

public class MessageMahjongGameShowParticles : IMessage
{
	public bool isShow;
	
	private MessageMahjongGameShowParticles()
	{
	}
	
	static private MessageMahjongGameShowParticles instance = new MessageMahjongGameShowParticles();
	
	static public MessageMahjongGameShowParticles Create(bool p_isShow)
	{
		instance.isShow = p_isShow;
		return instance;
	}
}
