/*
 * Data-free message whose Create always returns the same static instance instead of allocating.
 */
using UnityEngine;

public class MessageDestroyGameObjects : IMessage
{
	private MessageDestroyGameObjects()
	{
	}
	
	static private MessageDestroyGameObjects instance = new MessageDestroyGameObjects();
	
	static public MessageDestroyGameObjects Create()
	{
		return instance;
	}
}
