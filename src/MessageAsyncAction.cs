using UnityEngine;

// ================================================================================================
// used to tell a script to perform an asynchronous action, that does a very basic job.
// ================================================================================================
public class MessageAsyncAction : IMessage
{
	public AsyncTask asyncAction;

    private MessageAsyncAction()
    {
    }

    static MessageAsyncAction instance = new MessageAsyncAction();
    static public MessageAsyncAction Create(AsyncTask p_action)
    {
        instance.asyncAction = p_action;
        return instance;
    }
}
