/*
 * Holds a view id; Create overwrites it on one shared instance and returns that instance.
 */
using UnityEngine;

public class MessageViewIdChanged : IMessage
{
	public int viewId;
	
	private MessageViewIdChanged()
	{
	}
	
	static private MessageViewIdChanged instance = new MessageViewIdChanged();
	
	static public MessageViewIdChanged Create(int p_id)
	{
		instance.viewId = p_id;
		return instance;
	}
}
