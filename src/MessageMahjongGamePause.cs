/// <summary>
/// Carries a pause flag; Create overwrites it on one shared static instance and returns that
/// instance.
/// </summary>
public class MessageMahjongGamePause : IMessage
{
	public bool isActivatePause;
	
	private MessageMahjongGamePause()
	{
	}

	static private MessageMahjongGamePause instance = new MessageMahjongGamePause();
	
	static public MessageMahjongGamePause Create(bool p_isActivatePause)
	{
		instance.isActivatePause = p_isActivatePause;
		return instance;
	}
}
