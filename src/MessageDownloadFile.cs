/*
 * Carries a download request and its success and failure callbacks to an observer through the
 * dispatcher.
 */
using UnityEngine;
using System;

public class MessageDownloadFile : IMessage
{
	public WWWIP www;
	public System.Action<WWWIP> actionOnSuccess;
	public System.Action<WWWIP> actionOnFailed;

    private MessageDownloadFile()
    {
    }

    static MessageDownloadFile instance = new MessageDownloadFile();
    /// <summary>
    /// Overwrites the fields of the one shared instance and returns it, so each call replaces the
    /// previous message's contents.
    /// </summary>
    static public MessageDownloadFile Create(WWWIP p_www, System.Action<WWWIP> p_actionOnSuccess, System.Action<WWWIP> p_actionOnFailed)
    {
        instance.www = p_www;
        instance.actionOnSuccess = p_actionOnSuccess;
        instance.actionOnFailed = p_actionOnFailed;
        return instance;
    }
}
