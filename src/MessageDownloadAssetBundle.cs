/*
 * Carries a download request, its success and failure callbacks, and a list of asset bundle file
 * names to an observer through the dispatcher.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MessageDownloadAssetBundle : IMessage
{
	public WWWIP www;
	public System.Action<WWWIP> actionOnSuccess;
	public System.Action<WWWIP> actionOnFailed;
	public List<string> assetBundleFiles;

    private MessageDownloadAssetBundle()
    {
    }

    static MessageDownloadAssetBundle instance = new MessageDownloadAssetBundle();
    /// <summary>
    /// Every call fills and returns the same shared instance, so a message kept after a later
    /// Create sees the newer values.
    /// </summary>
    static public MessageDownloadAssetBundle Create(WWWIP p_www, System.Action<WWWIP> p_actionOnSuccess, System.Action<WWWIP> p_actionOnFailed, List<string> p_files)
    {
        instance.www = p_www;
        instance.actionOnSuccess = p_actionOnSuccess;
        instance.actionOnFailed = p_actionOnFailed;
        instance.assetBundleFiles = p_files;
        return instance;
    }
}
