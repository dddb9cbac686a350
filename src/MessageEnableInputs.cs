/*
 * Empty message; every Create call returns one shared instance.
 */
using UnityEngine;

public class MessageEnableInputs : IMessage
{
	private MessageEnableInputs()
	{
	}
	
	static private MessageEnableInputs instance = new MessageEnableInputs();
	
	static public MessageEnableInputs Create()
	{
		return instance;
	}
}
