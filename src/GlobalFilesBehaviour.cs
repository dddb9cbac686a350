/*
 * Queues file and asset-bundle download requests that arrive as dispatcher messages and fetches
 * them one at a time, driving a toolbar progress panel. Update calls ContinueDownloadingFiles,
 * which takes the head of ListOfElementsToDownload, skips audio the platform cannot play, and
 * starts the onAsynchronouslyLoadFile coroutine. That coroutine's outcome goes to onLoadingSucceed
 * or onLoadingFailed, which run the requester's callback, dequeue the element and clear
 * elementCurrentlyDownloaded so the next one can start. Loaded bundles are kept with their file
 * lists, so a later theme file listed in a bundle is taken from it instead of being fetched. Theme
 * files otherwise try a list of locations, and the location that succeeds moves to the front.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;
using ExportAssetBundles;

/// <summary>
/// One queued request: the WWWIP to fetch, the requester's two callbacks, and a file list whose
/// being non-null makes onLoadingSucceed treat the result as an asset bundle.
/// </summary>
internal sealed class ElementToDownload
{
	public ElementToDownload(WWWIP p_www, 
	                          Action<WWWIP> p_actionOnSuccess, 
	                          Action<WWWIP> p_actionOnFailed,
	                          List<string> p_listOfFiles)
	{
		wwwip = p_www;
		actionOnSuccess = p_actionOnSuccess;
		actionOnFailed = p_actionOnFailed;
		listOfFiles = p_listOfFiles;
	}
	public WWWIP	wwwip	{get; private set;}
	public Action<WWWIP> actionOnSuccess {get; private set;}
	public Action<WWWIP> actionOnFailed {get; private set;}
	public List<string> listOfFiles {get; private set;}
}
	
#region ListOfElementsToDownload
/// <summary>
/// FIFO queue whose two lists stay index-aligned: each add appends to both, and each remove drops
/// the same index from both.
/// </summary>
internal sealed class ListOfElementsToDownload
{
	// This is the loading queue
	private List<ElementToDownload>	loadingQueue = new List<ElementToDownload>();
	// Caching all file names that we download (necessary because WWWIP doesn't host AssetBundle name)
	private List<string> filesCache = new List<string>();

	public ListOfElementsToDownload ()
	{
	}
	
	public void Clear ()
	{
		loadingQueue.Clear ();
		filesCache.Clear ();
	}
	
	public int	GetCountOfElementsToDownload()
	{
		return loadingQueue.Count;
	}
	
	public List<string>	GetListOfFilesToDownload()
	{
		return filesCache;
	}
	
	/// <summary>
	/// Returns the head without removing it, so the element being downloaded still counts in
	/// GetCountOfElementsToDownload until removeElementToDownload is called.
	/// </summary>
	public ElementToDownload	getNextElementToDownload()
	{
		if (loadingQueue.Count > 0)
			return loadingQueue[0];
		return null;
	}
	
	public void			AddElementToDownload(WWWIP p_www,
	                                         Action<WWWIP> p_actionOnSuccess,
	                                         Action<WWWIP> p_actionOnFailed,
	                                         List<string> p_listOfFiles)
	{
		loadingQueue.Add(new ElementToDownload(p_www, p_actionOnSuccess, p_actionOnFailed, p_listOfFiles));
		filesCache.Add(p_www.AjustedResourcePath);
	}
	
	/// <summary>
	/// Removes the first entry holding this exact WWWIP reference; an unknown WWWIP is only logged.
	/// </summary>
	public void			removeElementToDownload(WWWIP p_www)
	{
		bool found = false;
		// Remove from loading queue
		for (int i = 0, length = loadingQueue.Count; i < length; ++i)
		{
			ElementToDownload e = loadingQueue[i];
			if (e.wwwip == p_www)
			{
				loadingQueue.RemoveAt(i);
				// Same index as loadingQueue, which keeps filesCache aligned with the queue.
				filesCache.RemoveAt (i);
				found = true;
				break;
			}
		}
		
		//
		// Errors handling
		//
		
		if (found == false)
		{
			Debug.LogError("Try to remove unexisting ElementToDownload from list of elements to download: " + p_www.AjustedResourcePath);
			return;
		}			
	}
	
	// Private methods
	private string		extractFileName(WWWIP p_www)
	{
		// For "themes/a/b.png" the last slash is at 8, so the result starts at 9 and is "b.png";
		// with no slash the index is 0 and the whole path is returned.
		int index = Math.Max(0, p_www.AjustedResourcePath.LastIndexOf("/") + 1);
		return p_www.AjustedResourcePath.Substring(index);
	}
}
#endregion

public sealed class GlobalFilesBehaviour
	:
		MonoBehaviour,
		IMessageObserver
{
	/// <summary>
	/// Set in the inspector; Awake takes its MainToolbarController, which Update uses for the
	/// loading panel.
	/// </summary>
	public GameObject mainToolBar;

	MainToolbarController _mainToolBar;
	/// <summary>
	/// Non-null while a download coroutine runs; ContinueDownloadingFiles starts nothing new until
	/// the callbacks or the abort branch reset it.
	/// </summary>
	ElementToDownload elementCurrentlyDownloaded;
	/// <summary>
	/// Highest queue length seen since the panel was shown; 0 means the panel is hidden.
	/// </summary>
	int _maxCountOfFilesToDownload = 0;

	/// <summary>
	/// Dispatches on the exact runtime type, so a subclass of these messages matches no branch.
	/// </summary>
	void IMessageObserver.OnMessage (IMessage p_msg)
	{
		System.Type t = p_msg.GetType ();
		
		if (t == typeof(MessageDownloadFile))
		{
			MessageDownloadFile msg = p_msg as MessageDownloadFile;
			AddFileToDownload (msg.www, msg.actionOnSuccess, msg.actionOnFailed);
		}
		else if (t == typeof(MessageDownloadAssetBundle))
		{
			MessageDownloadAssetBundle msg = p_msg as MessageDownloadAssetBundle;
			// Passing the bundle's file list is what marks this element as an asset bundle.
			AddFileToDownload (msg.www, msg.actionOnSuccess, msg.actionOnFailed, msg.assetBundleFiles);
		}
		else if (t == typeof(MessageUnloadAssetBundles))
		{
			RemoveAssetBundles ();
		}
	}
	
	void OnApplicationQuit ()
	{
	}

	/// <summary>
	/// Maps each loaded bundle to the paths it contains; isFileExistsInAssetBundles searches it and
	/// RemoveAssetBundles empties it.
	/// </summary>
	private Dictionary<AssetBundle, List<string>> assetBundlesFiles = new Dictionary<AssetBundle, List<string>>();
	private ListOfElementsToDownload list = new ListOfElementsToDownload();
	
	// The location use to cache the files
	private WWWIP.Location[] cacheLocations = new WWWIP.Location[5];
	
	/// <summary>
	/// Resolves the toolbar, sets the first location priority, keeps the object across scene loads
	/// and subscribes to the three message types handled in OnMessage.
	/// </summary>
	void Awake ()
	{
		if (mainToolBar != null)
		{
			_mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
		}

		//
		// Initialize the locations used to download / cahce assets
		//

		cacheLocations[0] = WWWIP.Location.SomewhereInThemeFolder;	// Try local first
		// The order here is only the starting one; onAsynchronouslyLoadFile moves each location
		// that succeeds to index 0.
		cacheLocations[1] =	WWWIP.Location.SomewhereInThemeFolderBis;
		cacheLocations[2] = WWWIP.Location.First;				// Then the first available location
		cacheLocations[3] = WWWIP.Location.DownloadedFromWebInThemeFolder;
		cacheLocations[4] = WWWIP.Location.SomewhereOnHardDrive;	// And the hard drive as last chance

		//
		// Initializer
		//
		DontDestroyOnLoad(this); // So that this object is not destroyed when the level change (the scene is modified)

		MessageDispatcher.Instance.attachObserver(this, typeof(MessageDownloadFile));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageDownloadAssetBundle));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageUnloadAssetBundles));
	}

	public void Start ()
	{
		
	}
	
	public void Update ()
	{
		// Runs first so an element dropped or started this frame is already reflected in the count
		// below.
		ContinueDownloadingFiles ();

		int remainingFiles = list.GetCountOfElementsToDownload();
		if (remainingFiles > 0)
		{
			// A peak of 0 means the panel is hidden, so the first frame with pending files shows
			// it.
			if (_maxCountOfFilesToDownload == 0)
				_mainToolBar.ShowThemeLoadingPanel();
			_maxCountOfFilesToDownload = System.Math.Max(remainingFiles, _maxCountOfFilesToDownload);
			// With a peak of 5 and 3 remaining the bar shows (5 - 3) / 5 = 0.4; since the element
			// being fetched is still counted, a fresh batch starts at 0.
			float percentage = (float)(Mathf.Max(0, _maxCountOfFilesToDownload - remainingFiles)) / _maxCountOfFilesToDownload;
			_mainToolBar.SetThemeLoadingProgressionPercentage(percentage);
		}
		else
		{
			// When the queue empties the bar is forced to 100%, the panel hidden and the peak
			// reset, so the next batch starts a new count.
			if (_maxCountOfFilesToDownload != 0)
			{
				_mainToolBar.SetThemeLoadingProgressionPercentage(1);
				_mainToolBar.HideThemeLoadingPanel();
				_maxCountOfFilesToDownload = 0;
			}
		}

		// Per-file bar uses the running WWW's progress, between 0 and 1.
		if (remainingFiles > 0 && elementCurrentlyDownloaded != null)
		{
			// Look for precise progression
			WWWIP w = elementCurrentlyDownloaded.wwwip;
			if (w != null && w.www != null)
			{
				// We are currently downloading a file
				_mainToolBar.SetThemeLoadingProgressionPercentageForFile(w.www.progress);
			}
		}
	}
	
	// Asset Bundles
	private void RemoveAssetBundles ()
	{
		// Unload(false) frees each bundle but leaves objects already loaded from it; afterwards
		// isFileExistsInAssetBundles finds nothing, so theme files go back to the location search.
		foreach (KeyValuePair<AssetBundle, List<string>> p in assetBundlesFiles)
		{
			p.Key.Unload(false); // delete AssetBundle
		}
		assetBundlesFiles.Clear ();
		// Releases assets no longer referenced now that the bundles are gone, then forces a
		// garbage collection.
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
	}
	
	//
	// Messages
	//
	
	private void AddFileToDownload (WWWIP p_www, 
	                                Action<WWWIP> p_actionOnSuccess, 
	                                Action<WWWIP> p_actionOnFailed,
	                                List<string> p_listOfFiles = null)
	{
		// A request without a failure callback is logged and never queued; the success callback is
		// not checked here.
		if (p_actionOnFailed == null)
		{
			Debug.LogError ("AddFileToDownload can always fail so please give an action on failure for: " + p_www.AjustedResourcePath);
			return;
		}
		list.AddElementToDownload (p_www, p_actionOnSuccess, p_actionOnFailed, p_listOfFiles);
	}
	
	private int GetCountOfElementsToDownload ()
	{
		return list.GetCountOfElementsToDownload();
	}
	
	private List<string> GetListOfFilesToDownload()
	{
		return list.GetListOfFilesToDownload();
	}

	/// <summary>
	/// When idle, picks the next usable element and starts its coroutine; when busy, only checks
	/// whether the current transfer was aborted.
	/// </summary>
	private void ContinueDownloadingFiles()
	{
		if (elementCurrentlyDownloaded == null)
		{
			bool found = false;
			bool toSkip = false;
			// do...while, especially for audio files that could be not supported on the current platform
			do
			{
				// The element stays in the queue while it downloads; only removal makes the next
				// one the head.
				elementCurrentlyDownloaded = list.getNextElementToDownload ();

				found = elementCurrentlyDownloaded != null;
				if (found)
				{
					string resourcePath = elementCurrentlyDownloaded.wwwip.AjustedResourcePath;
					// An unsupported audio file is removed and the loop reads the new head, so
					// several in a row are skipped in one call.
					toSkip = GlobalUtils.isAudioFile(resourcePath) && !GlobalUtils.isAudioFileCompatibleWithPlateform(resourcePath);
					// If it is an audio file that is incompatible on the current device -> skip
					if (toSkip)
					{
						list.removeElementToDownload(elementCurrentlyDownloaded.wwwip);
					}
				}
			} while (found && toSkip);

			// Null here means the queue is empty, and nothing is started.
			if (elementCurrentlyDownloaded != null)
			{
				// The coroutine reports to this class's handlers, which do the queue bookkeeping
				// before forwarding to the requester's callbacks.
				StartCoroutine (onAsynchronouslyLoadFile (elementCurrentlyDownloaded.wwwip,
			                                      onLoadingSucceed,
			                                      onLoadingFailed));
			}
		}
		else if (elementCurrentlyDownloaded.wwwip.abortFileTransfert == true)
		{
			// The coroutine calls no callback for an aborted transfer, so this branch is what
			// releases the WWW, dequeues the element and frees the slot for the next Update.
			elementCurrentlyDownloaded.wwwip.www.Dispose();
			elementCurrentlyDownloaded.wwwip.ForceNullWWW();
			System.GC.Collect();
			list.removeElementToDownload(elementCurrentlyDownloaded.wwwip);
			elementCurrentlyDownloaded = null;
		}
	}

	/// <summary>
	/// Registers the bundle when the element carries a file list; if no bundle came back, the
	/// failure callback runs instead of the success one.
	/// </summary>
	private void onLoadingSucceed(WWWIP p_www)
	{
		if (elementCurrentlyDownloaded != null)
		{
			bool toSendActionOnSuccess = true;
			// Store the AssetBundle
			if (elementCurrentlyDownloaded.listOfFiles != null)
			{
				if (p_www.www != null && p_www.www.assetBundle != null)
				{
					// Dictionary.Add throws if this bundle is already a key.
					assetBundlesFiles.Add(p_www.www.assetBundle, elementCurrentlyDownloaded.listOfFiles);
				}
				else
				{
					elementCurrentlyDownloaded.actionOnFailed(p_www);
					toSendActionOnSuccess = false;
					Debug.LogError("GlobalFilesBehaviour has finished to download a file that should be an asset bundle because a list of files is given. But the assetBundle member of www is null! WWWIP is: " + p_www.AjustedResourcePath);
				}
			}
			if (toSendActionOnSuccess)
				elementCurrentlyDownloaded.actionOnSuccess(p_www);
			// Removal comes after the callback, so while the callback runs the element is still
			// the queue head and still counted.
			list.removeElementToDownload(p_www);
			elementCurrentlyDownloaded = null;
		}
		else
		{
			Debug.LogError("GlobalFilesBehaviour has finished do download a file successfully but instance has been lost: " + p_www.AjustedResourcePath);
		}
	}
	
	/// <summary>
	/// Forwards the failure to the requester, then dequeues and frees the slot exactly as the
	/// success path does.
	/// </summary>
	private void onLoadingFailed(WWWIP p_www)
	{
		if (elementCurrentlyDownloaded != null)
		{
			elementCurrentlyDownloaded.actionOnFailed(p_www);
			list.removeElementToDownload(p_www);
			elementCurrentlyDownloaded = null;
		}
		else
		{
			Debug.LogError("GlobalFilesBehaviour has failed do download a file successfully and instance has been lost: " + p_www.AjustedResourcePath);
		}
	}

	/// <summary>
	/// Linear search returning the first bundle whose file list holds this exact path string, or
	/// null.
	/// </summary>
	private AssetBundle	isFileExistsInAssetBundles(string p_path)
	{
		AssetBundle ret = null;
		foreach (KeyValuePair<AssetBundle, List<string>> bundle in assetBundlesFiles)
		{
			if (bundle.Value.Contains(p_path))
			{
				ret = bundle.Key;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Chooses a fetch strategy by WWWIP type, waits for the request, then calls exactly one of the
	/// callbacks unless the transfer was aborted or the success callback is null.
	/// </summary>
	private IEnumerator onAsynchronouslyLoadFile(WWWIP p_wwwip,
	                                       Action<WWWIP> p_actionOnSuccess,
	                                       Action<WWWIP> p_actionOnFailed)
	{
		if (p_wwwip != null)
		{
			if (p_actionOnSuccess != null)
			{
				string urlDownloaded = null;
				// Nothing is fetched for this type: success is reported at once and the WWW
				// release at the end is not reached.
				if (p_wwwip.type == WWWIP.Type.TypeDummy)
				{
					p_actionOnSuccess(p_wwwip);
				}
				else
				{
					bool isDirectDownloadFailed = false;
					if (p_wwwip.type == WWWIP.Type.TypeLocalMachineAbsolutePath)
					{
						// Verify this file exists before try to download it
						if (!FilesUtils.IsFileExists(p_wwwip.AjustedResourcePath))
						{
							// A missing local file is marked failed without any request, so the
							// failure callback runs below.
							isDirectDownloadFailed = true;
						}
						else
						{
							WWW wwwToDownload = p_wwwip.createWWWToLocalFile(WWWIP.Location.SomewhereOnHardDrive);
							if (wwwToDownload != null)
							{
								urlDownloaded = wwwToDownload.url;
								yield return p_wwwip.www;
								// The error is only logged here; the success or failure decision
								// is made after the branches.
								if (p_wwwip.www.error != null)
								{
									Debug.Log("onAsynchronouslyLoadFile failed to download: " + p_wwwip.www.url);
								}
							}
						}
					}
					else if (p_wwwip.type == WWWIP.Type.TypeWebFile)
					{
						// Try to get the web file the nearest way possible
						WWW wwwToDownload = p_wwwip.createWWWToLocalFile(WWWIP.Location.First);
						if (wwwToDownload != null)
						{
							urlDownloaded = wwwToDownload.url;
							yield return p_wwwip.www;
						}
					}
					else
					{
						// A file within the theme folder, we need to know if this file is already within an asset bundle,
						// when this is the case no need to download it from the local machine, because it is already an asset bundle.
						// Perfect solution would be that in Unity when an AssetBundle contains an AssetBundle, that asset bundle is also downloaded when writing www.assetBundle
						// But the solution has been done with an algorithm for making our custom bundle
						AssetBundle ab = isFileExistsInAssetBundles(p_wwwip.InitialResourcePath);
						// A bundle hit sets assetBundle, which on its own makes the check below
						// report success.
						if (ab != null)
						{
							// File already found within an AssetBundle
							p_wwwip.assetBundle = ab;
						}
						else
						{
							// Assume failure until some location answers without error.
							isDirectDownloadFailed = true;
							// Locations are tried in their current priority; one that yields no
							// WWW is skipped without waiting.
							for (int i = 0, length = cacheLocations.Length; i < length; ++i)
							{
								WWWIP.Location l = cacheLocations[i];
								
								WWW wwwToDownload = p_wwwip.createWWWToLocalFile(l);
								if (wwwToDownload != null)
								{
									urlDownloaded = wwwToDownload.url;
									yield return p_wwwip.www;

									// Update ordre of access
									if (p_wwwip.www.error == null)
									{
										// Put it first
										if (i != 0)
										{
											// Shifts the entries before i down by one; with order
											// A,B,C,D,E and success at i = 3 the result is
											// D,A,B,C,E, and i ends at 0.
											for (int j = i; --j >= 0; i = j)
											{
												cacheLocations[i] = cacheLocations[i-1];
											}
											cacheLocations[i] = l;
										}
										isDirectDownloadFailed = false;
										// The first location that succeeds ends the search.
										break;
									}
									else if (p_wwwip.www.error != null)
									{
										// A failed location is only logged and the loop moves on;
										// if all fail, isDirectDownloadFailed stays true.
										Debug.Log("onAsynchronouslyLoadFile failed a simple 'try' to download: " + p_wwwip.www.url + " with error: " + p_wwwip.www.error);
									}
								}
							}
						}
					}
					// An aborted transfer gets no callback here; ContinueDownloadingFiles' abort
					// branch dequeues it.
					if (p_wwwip.abortFileTransfert)
					{
						Debug.Log("Download of this file has been aborted: " + urlDownloaded);
					}
					else if (p_wwwip.assetBundle != null ||
					    (p_wwwip.www != null && p_wwwip.www.error == null && !isDirectDownloadFailed))
					{
						// Success needs either a bundle hit, or a finished WWW with no error that
						// was not marked failed.
						p_actionOnSuccess(p_wwwip);
					}
					else if (p_actionOnFailed != null)
					{
						p_actionOnFailed(p_wwwip);
					}
					else
					{
						Debug.LogError("onAsynchronouslyLoadFile failed to download: " + p_wwwip.www.url + " with error: " + p_wwwip.www.error);
					}
					// The callbacks run before this release, so they are where the downloaded data
					// must be read.
					p_wwwip.freeWWWMemory();	// After having called p_actionOnSuccess or p_actionOnFailed, free WWW memory
				}
			}
			else
			{
				// With no success callback nothing is fetched and neither callback is called.
				Debug.LogWarning("onAsynchronouslyLoadFile didn't load file: " + p_wwwip.AjustedResourcePath + " because there is nothing to do on loading finish");
			}
		}
		else
		{
			Debug.LogError("onAsynchronouslyLoadFile failed because p_wwwip is null");
		}
	}
}
