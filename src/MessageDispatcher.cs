/*
 * Routes messages through one shared singleton to observers registered for each exact message
 * type. Observers attach for a System.Type. postMessage hands a message straight to every observer
 * in that type's list, in attach order, before it returns. dispatchMessages drains a FIFO queue
 * through the same notify path, and Destroy empties both the queue and the registrations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IMessageObserver
{
	void OnMessage(IMessage msg);
}

public interface IMessage
{
}

public sealed class MessageDispatcher
{
    #region  members

    private class MessageObserverList : List<IMessageObserver>
    {
    }

    /// <summary>
    /// Drained in order by dispatchMessages and listed by toString.
    /// </summary>
    private Queue<IMessage> messagesToDispatch = new Queue<IMessage>();
    /// <summary>
    /// Keyed by a message's runtime type, so an observer attached for a base type such as
    /// MessageWebServer does not receive a MessageWebServerAbort.
    /// </summary>
    private Dictionary<System.Type, MessageObserverList> observers = new Dictionary<System.Type, MessageObserverList>(100);
    private MessageDispatcher()
	{
	}

    private static readonly MessageDispatcher instance = new MessageDispatcher(); //Singleton instance

    #endregion

    /// <summary>
    /// Adds obs to the list for type and creates that list on first use; attaching the same
    /// observer twice for one type keeps a single entry.
    /// </summary>
    public void attachObserver(IMessageObserver obs, System.Type type)
    {
        MessageObserverList observerList = null;
        if (observers.TryGetValue(type, out observerList))
        {
            if (!observerList.Contains(obs))
                observerList.Add(obs);
        }
        else
        {
            MessageObserverList newObserverList = new MessageObserverList();
            newObserverList.Add(obs);
            observers.Add(type, newObserverList);
        }
    }

    /// <summary>
    /// Removes obs from every type's list, repeating Remove until it returns false so that no
    /// occurrence is left behind.
    /// </summary>
    public void detachObserver(IMessageObserver obs)
    {
        foreach(MessageObserverList observerList in observers.Values)
        {
            while (observerList.Remove(obs)) ;
        }
    }

    /// <summary>
    /// Delivers at once rather than queueing, so all matching observers have run by the time this
    /// returns.
    /// </summary>
    public void postMessage(IMessage msg)
    {
        notifyObservers(msg);
    }

    public void dispatchMessages()
    {
        while (messagesToDispatch.Count > 0)
        {
            IMessage msg = messagesToDispatch.Dequeue();               
            notifyObservers(msg);          
        }
    }

    #region  statics
    public static MessageDispatcher Instance { get {return instance;} }

    #endregion

    private void notifyObservers(IMessage msg)
    {
        MessageObserverList observerList = null;
        // The lookup uses msg.GetType(), the exact runtime type, with no fallback to base types or
        // interfaces.
        if (observers.TryGetValue(msg.GetType(), out observerList))
        {
            // max is fixed before the loop, so observers attached during this dispatch are not
            // reached in this pass.
            for (int i = 0, max = observerList.Count; i < max; ++i)
            {
                if (i < observerList.Count)
                {
                    IMessageObserver observer = observerList[i];
                    observer.OnMessage(msg);
                    // An observer detached meanwhile shifted the list: the next one now stands at i
                    if (i < observerList.Count && observerList[i] != observer)
                    {
                        // Example: the list is [A, B, C] and A detaches itself in OnMessage,
                        // leaving [B, C]; slot 0 now holds B, so i goes to -1 and max to 2, and
                        // the loop's ++i then visits B at 0.
                        --i;
                        --max;
                    }
                }
                else
                {
                    // The list shrank below i, so no observers remain to notify.
                    break;
                }
            }
        }
    }

    public void Destroy()
    {
        messagesToDispatch.Clear();
        observers.Clear();
    }

    public string toString()
    {
        string s = "\n[ Messages to dispatch:\n";
        foreach (IMessage msg in messagesToDispatch)
        {
            s += msg + "\n"; 
        }
        s += "]\n";
        s += "[ Registered observers:\n";
        foreach (KeyValuePair<System.Type, MessageObserverList> entry in observers)
        {
            s += "Key: " + entry.Key + " Values: ";
            if(entry.Value != null)
            {
                foreach (IMessageObserver observer in entry.Value)
                {
                    s += observer.ToString() + ",";
                }
            }
            s += "\n";
        }
        s += "]";
        return s;
    }

}
