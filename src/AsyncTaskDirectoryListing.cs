/*
 * Lists either theme folders or theme description files under two roots, each joined to an offset
 * folder, and hands the collected full paths to a callback. OnThreadRun picks the mode and offset
 * from the type of search. It then searches the persistent data root and the data root, in that
 * order, and marks the task done. Both searches append to one shared result list, which OnTaskDone
 * passes on. A failure inside one root is logged and swallowed, so the other root is still
 * searched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public class AsyncTaskDirectoryListing : AsyncTask
{
    public enum TypeOfSearch
    {
        LIST_OF_DOWNLOADED_THEMES = 0,
        LIST_OF_THEME_DESCRIPTION_FILES = 1,
    }

    private TypeOfSearch typeOfSearch;
    private Action<List<string>> onListingReady;
    /// <summary>
    /// Shared by both SearchIntoFolder calls, so entries from the persistent data root come first;
    /// a theme present under both roots appears twice.
    /// </summary>
    private List<string> result = new List<string>();

    // Methods *******************************************************
    public AsyncTaskDirectoryListing(TypeOfSearch p_typeOfSearch, Action<List<string>> p_onListingReady)
    {
        typeOfSearch = p_typeOfSearch;
        onListingReady = p_onListingReady;
    }

    public override void OnThreadRun()
    {
        bool isFolderSearch = false;
        bool isAvoidInProgressFile = false;
        string offsetFolderPath = null;
        if (typeOfSearch == TypeOfSearch.LIST_OF_DOWNLOADED_THEMES)
        {
            offsetFolderPath = GlobalUtils.FOLDER_OFFSET_PATH_FOR_THEMES;
            isFolderSearch = true;
            // Only the downloaded-themes mode skips folders whose download is still in progress;
            // the description-file mode never checks for the marker.
            isAvoidInProgressFile = true;
        }
        else if (typeOfSearch == TypeOfSearch.LIST_OF_THEME_DESCRIPTION_FILES)
        {
            isFolderSearch = false;
            offsetFolderPath = GlobalUtils.FOLDER_OFFSET_PATH_FOR_DESCRIPTIONS;
        }

        // Root and offset are joined by plain string concatenation, so any separator between them
        // must already be part of one of the two strings.
        SearchIntoFolder(GlobalUtils.APPLICATION_PERSISTENT_DATA_PATH + offsetFolderPath, isFolderSearch, isAvoidInProgressFile);
        SearchIntoFolder(GlobalUtils.APPLICATION_DATA_PATH + offsetFolderPath, isFolderSearch, isAvoidInProgressFile);

        // Task Done. No problems found.
        SetTaskDone(true);
    }

    /// <summary>
    /// Appends matching full paths to result and adds nothing if the folder does not exist; if an
    /// exception is thrown part way, paths already added stay in the list.
    /// </summary>
    private void SearchIntoFolder(string p_path, bool p_isFolderSearch, bool p_isAvoidInProgressFile)
    {
        try
        {
            UnityEngine.Debug.Log("Searching into: " + p_path);
            DirectoryInfo dirInfo = new DirectoryInfo(p_path);
            if (dirInfo != null)
            {
                if (dirInfo.Exists == true)
                {
                    if (p_isFolderSearch == true)
                    {
                        DirectoryInfo[] dirs = dirInfo.GetDirectories();
                        foreach (DirectoryInfo info in dirs)
                        {
                            if (info != null)
                            {
                                if (info.Name != "." && info.Name != "..")
                                {
                                    if (p_isAvoidInProgressFile == false)
                                    {
                                        result.Add(info.FullName);
                                    }
                                    else
                                    {
                                        // A theme folder counts as complete only when the progress
                                        // marker file is absent, e.g. a folder still holding the
                                        // marker is left out of the result.
                                        string pathOfFile = info.FullName + Path.DirectorySeparatorChar + GlobalUtils.NAME_OF_FILE_INDICATING_THEME_DOWNLOAD_PROGRESS;
                                        if (File.Exists(pathOfFile) == false)
                                        {
                                            result.Add(info.FullName);
                                        }			
                                    }
                                }            
                            }
                        }
                    }
                    else // Searching files to add to results
                    {
                        FileInfo[] files = dirInfo.GetFiles();
                        foreach (FileInfo info in files)
                        {
                            // Add only files that are the ones that describe themes
                            if (typeOfSearch == TypeOfSearch.LIST_OF_THEME_DESCRIPTION_FILES)
                            {
                                // The regex is tested against the bare file name, not the full
                                // path, while the full path is what gets stored.
                                if (info != null && GlobalUtils.REGEX_THEME_DESCRIPTION_FILES.IsMatch(info.Name) == true)
                                {
                                    result.Add(info.FullName);
                                }     
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
            // The exception is swallowed, and OnThreadRun still reports the task as done with
            // success true.
            UnityEngine.Debug.LogWarning("StartDirectoryListing(): Exception in folder search: " + p_path);
        }
    }

    /// <summary>
    /// The callback receives the same list instance that was filled, which is empty when nothing
    /// matched or no folder existed.
    /// </summary>
    public override void OnTaskDone()
    {
        if (onListingReady != null)
        {
            onListingReady(result);
        }
    }
}
