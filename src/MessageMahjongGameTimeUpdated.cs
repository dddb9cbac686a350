/*
 * Holds a float time; Create writes it onto one shared static instance and returns that instance.
 */
using UnityEngine;

public class MessageMahjongGameTimeUpdated : IMessage
{
	public float time;
	
	private MessageMahjongGameTimeUpdated()
	{
	}
	
	static private MessageMahjongGameTimeUpdated instance = new MessageMahjongGameTimeUpdated();
	
	static public MessageMahjongGameTimeUpdated Create(float p_time)
	{
		instance.time = p_time;
		return instance;
	}
}
