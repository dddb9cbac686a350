/*
 * A message without fields; Create reuses a single static instance rather than building a new one.
 */
using UnityEngine;

public class MessageLightingOffsetForBumpChanged : IMessage
{
	private MessageLightingOffsetForBumpChanged()
	{
	}
	
	static private MessageLightingOffsetForBumpChanged instance = new MessageLightingOffsetForBumpChanged();
	
	static public MessageLightingOffsetForBumpChanged Create()
	{
		return instance;
	}
}
