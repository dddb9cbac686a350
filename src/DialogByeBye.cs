/*
 * Component that keeps a toolbar object reference; its Start and Update bodies are empty.
 */
using UnityEngine;

public class DialogByeBye : MonoBehaviour
{
	public GameObject mainToolBar;
	private MainToolbarController _mainToolBar;
	
	void Start()
	{
	}
	
	void Update()
	{
	}
}
