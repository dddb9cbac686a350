/*
 * A MonoBehaviour whose only handler, OnApplicationQuit, does nothing.
 */
using UnityEngine;

public class GlobalLastScriptForExit : MonoBehaviour
{
	void OnApplicationQuit ()
	{
	}
	
}
