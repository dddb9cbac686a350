/*
 * Signal message with no fields; every Create returns the same single instance.
 */
using UnityEngine;

public class MessageUnloadAssetBundles : IMessage
{
    private MessageUnloadAssetBundles()
    {
    }

    static MessageUnloadAssetBundles instance = new MessageUnloadAssetBundles();
    static public MessageUnloadAssetBundles Create()
    {
        return instance;
    }
}
