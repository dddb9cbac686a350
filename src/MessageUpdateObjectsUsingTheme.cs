/*
 * Signal message with no fields whose Create returns one shared instance, so observers react to
 * its type alone.
 */
using UnityEngine;

public class MessageUpdateObjectsUsingTheme : IMessage
{
    private MessageUpdateObjectsUsingTheme()
    {
    }

    static MessageUpdateObjectsUsingTheme instance = new MessageUpdateObjectsUsingTheme();
    static public MessageUpdateObjectsUsingTheme Create()
    {
        return instance;
    }
}
