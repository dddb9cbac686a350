/*
 * Asks an observer to play an audio clip, tagged with one of four effect categories.
 */
using UnityEngine;

public class MessagePlayAudioFx : IMessage
{
	public enum TYPE
	{
		STANDARD_FX,
		MOUSE_OVER_TILE_FX,
		TILE_ASSOCIATION_FX,
		BACKGROUND_FX,
	}

	public AudioClip audioClip;
	public TYPE type;

    private MessagePlayAudioFx()
    {
    }


    static MessagePlayAudioFx instance = new MessagePlayAudioFx();
    /// <summary>
    /// Overwrites and returns the shared instance, so a reference kept across calls sees the newest
    /// clip and type.
    /// </summary>
    static public MessagePlayAudioFx Create(AudioClip p_audioClip, TYPE p_type)
    {
        instance.audioClip = p_audioClip;
		instance.type = p_type;
        return instance;
    }
}
