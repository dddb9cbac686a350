/*
 * Carries two tile numbers; Create writes both onto one shared static instance and returns it,
 * replacing the earlier pair.
 */
using UnityEngine;

public class MessageShowSpecifiedGameAdvice : IMessage
{
	public int tile1;
	public int tile2;
	
	private MessageShowSpecifiedGameAdvice()
	{
	}
	
	static private MessageShowSpecifiedGameAdvice instance = new MessageShowSpecifiedGameAdvice();
	
	static public MessageShowSpecifiedGameAdvice Create(int p_tile1, int p_tile2)
	{
		instance.tile1 = p_tile1;
		instance.tile2 = p_tile2;
		return instance;
	}
}
