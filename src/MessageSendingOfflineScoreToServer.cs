/*
 * Reports progress in sending offline scores as a current count against a total.
 */
using UnityEngine;

public class MessageSendingOfflineScoreToServer : IMessage
{
	public int total;
	public int current;

    private MessageSendingOfflineScoreToServer()
    {
    }

    static MessageSendingOfflineScoreToServer instance = new MessageSendingOfflineScoreToServer();
	/// <summary>
	/// The arguments come as total, then current; the shared instance is overwritten on each call.
	/// </summary>
	static public MessageSendingOfflineScoreToServer Create(int p_total, int p_current)
    {
		instance.current = p_current;
		instance.total = p_total;
        return instance;
    }
}
