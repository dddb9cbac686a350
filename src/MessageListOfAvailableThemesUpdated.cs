/*
 * Carries no data; Create returns the same static instance on each call, so sends allocate
 * nothing.
 */
using UnityEngine;
using ExportAssetBundles;

public class MessageListOfAvailableThemesUpdated : IMessage
{
	private MessageListOfAvailableThemesUpdated()
	{
	}
	
	static private MessageListOfAvailableThemesUpdated instance = new MessageListOfAvailableThemesUpdated();

	static public MessageListOfAvailableThemesUpdated Create()
	{
		return instance;
	}
}
