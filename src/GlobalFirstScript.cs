using UnityEngine;


using Facebook;
using Facebook.MiniJSON;

public class GlobalFirstScript : MonoBehaviour {
	
	void Awake ()
	{
	}
	
}
