using UnityEngine;

// This message is used in GameScene when loaded. It's used to call GameManager Initialize method.
// The reason is that Awake() method order is not sure during the time. So this message is used
// to force all other objects to do their Awake method before to call GameManager Initialize method.
public class MessageInitializeGameComponents : IMessage
{
	private MessageInitializeGameComponents()
	{
	}
	
	static private MessageInitializeGameComponents instance = new MessageInitializeGameComponents();
	
	static public MessageInitializeGameComponents Create()
	{
		return instance;
	}
}
