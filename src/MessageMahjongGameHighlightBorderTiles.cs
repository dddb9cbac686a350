/*
 * Carries a highlight flag; Create stores the flag on one static instance shared by every caller,
 * so the last call's value wins.
 */
using UnityEngine;

public class MessageMahjongGameHighlightBorderTiles : IMessage
{
	public bool isHighlight;
	
	private MessageMahjongGameHighlightBorderTiles()
	{
	}
	
	static private MessageMahjongGameHighlightBorderTiles instance = new MessageMahjongGameHighlightBorderTiles();
	
	static public MessageMahjongGameHighlightBorderTiles Create(bool p_isHighlight)
	{
		instance.isHighlight = p_isHighlight;
		return instance;
	}
}
