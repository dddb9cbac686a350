/*
 * Holds a score; Create overwrites it on one shared instance and returns that instance.
 */
using UnityEngine;

public class MessageMahjongAddScore : IMessage
{
	public int score;

	private MessageMahjongAddScore()
	{
	}
	
	static private MessageMahjongAddScore instance = new MessageMahjongAddScore();
	
	static public MessageMahjongAddScore Create(int p_score)
	{
		instance.score = p_score;
		return instance;
	}
}
