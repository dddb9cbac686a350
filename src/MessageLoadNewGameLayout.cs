/*
 * Carries a layout's index, name and description; Create overwrites all three on one shared static
 * instance, so a reference obtained earlier sees the latest values.
 */
using UnityEngine;

public class MessageLoadNewGameLayout : IMessage
{
	public int layoutIndex;
	public string layoutName;
	public string layoutDescription;
	
	private MessageLoadNewGameLayout()
	{
	}
	
	static private MessageLoadNewGameLayout instance = new MessageLoadNewGameLayout();
	
	static public MessageLoadNewGameLayout Create(int p_layoutIndex, string p_layoutName, string p_layoutDescription)
	{
		instance.layoutIndex = p_layoutIndex;
		instance.layoutName = p_layoutName;
		instance.layoutDescription = p_layoutDescription;
		return instance;
	}
}
