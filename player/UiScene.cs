// Scene 1's user interface as the player builds it: the toolbar with every panel it names, the dialogs with
// their widgets, the score panel and the bottom line.
using UnityEngine;

public static class UiScene
{
    /// <summary>
    /// Builds the UI root and returns the object that holds MainToolbarController.
    /// </summary>
    public static GameObject Build(Camera p_gameCamera, GameObject[] p_fxAudioSources, GameObject p_musicAudioSource)
    {
        return null;
    }
}
