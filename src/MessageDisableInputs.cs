/*
 * Empty message; Create returns a single shared static instance every time.
 */
using UnityEngine;

public class MessageDisableInputs : IMessage
{
	private MessageDisableInputs()
	{
	}
	
	static private MessageDisableInputs instance = new MessageDisableInputs();
	
	static public MessageDisableInputs Create()
	{
		return instance;
	}
}
