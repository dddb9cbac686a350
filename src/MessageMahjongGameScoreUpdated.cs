/*
 * Holds a score value; Create writes it onto a single shared instance, so a reference kept earlier
 * sees the new score.
 */
using UnityEngine;

public class MessageMahjongGameScoreUpdated : IMessage
{
	public int score;
	
	private MessageMahjongGameScoreUpdated()
	{
	}
	
	static private MessageMahjongGameScoreUpdated instance = new MessageMahjongGameScoreUpdated();
	
	static public MessageMahjongGameScoreUpdated Create(int p_score)
	{
		instance.score = p_score;
		return instance;
	}
}
