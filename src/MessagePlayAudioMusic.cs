/*
 * Asks an observer to play a music clip; Create reuses one shared instance and overwrites its clip
 * on each call.
 */
using UnityEngine;

public class MessagePlayAudioMusic : IMessage
{
	public AudioClip audioClip;

    private MessagePlayAudioMusic()
    {
    }

    static MessagePlayAudioMusic instance = new MessagePlayAudioMusic();
    static public MessagePlayAudioMusic Create(AudioClip p_audioClip)
    {
        instance.audioClip = p_audioClip;
        return instance;
    }
}
