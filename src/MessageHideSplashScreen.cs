/*
 * Signal message with no fields; Create always hands back the same single instance.
 */
using UnityEngine;

public class MessageHideSplashScreen : IMessage
{
    private MessageHideSplashScreen()
    {
    }

    static MessageHideSplashScreen instance = new MessageHideSplashScreen();
    static public MessageHideSplashScreen Create()
    {
        return instance;
    }
}
