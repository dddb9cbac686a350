/*
 * Carries a seed; Create writes it into one shared static instance, so each call overwrites the
 * seed seen by earlier holders.
 */
using UnityEngine;

public class MessageCreateNewGameFromCurrentLayout : IMessage
{
	public int seed;
	
	private MessageCreateNewGameFromCurrentLayout()
	{
	}
	
	static private MessageCreateNewGameFromCurrentLayout instance = new MessageCreateNewGameFromCurrentLayout();
	
	static public MessageCreateNewGameFromCurrentLayout Create(int p_seed)
	{
		instance.seed = p_seed;
		return instance;
	}
}
