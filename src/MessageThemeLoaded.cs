/*
 * Signals that theme loading finished and whether it succeeded, using one shared instance that
 * each Create rewrites.
 */
using UnityEngine;

public class MessageThemeLoaded : IMessage
{
	public bool isSuccess;

    private MessageThemeLoaded()
    {
    }

    static MessageThemeLoaded instance = new MessageThemeLoaded();
    static public MessageThemeLoaded Create(bool p_isSuccess)
    {
        instance.isSuccess = p_isSuccess;
        return instance;
    }
}
