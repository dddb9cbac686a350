using System;
using System.IO;
using System.Text;
using UnityEngine;
/// <summary>
/// Files utilities.
/// </summary>
public class FilesUtils
{
    public FilesUtils()
    {
    }

    /// <summary>
    /// Determines whether file exists.
    /// </summary>
    /// <returns>
    /// <c>true</c> if file exists; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsFileExists(string p_path)
    {
        bool rtn = false;
        try
        {
            // Test whether the file exists.
            rtn = System.IO.File.Exists(p_path);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        return rtn;
    }
	
	/// <summary>
    /// Determines whether directory path exists.
    /// </summary>
    /// <returns>
    /// <c>true</c> if directory exists; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsDirectoryExists(string p_path)
    {
        bool rtn = false;
        try
        {
            // Test whether the directory exists.
            rtn = System.IO.Directory.Exists(p_path);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
        return rtn;
    }

    /// <summary>
    /// Extracts the name of the file from path, including extention.
    /// </summary>
    /// <returns>
    /// The file name.
    /// </returns>
    public static string ExtractFileName(string p_path)
    {
        int fileNameStartIdx = Math.Max(p_path.LastIndexOf("/") + 1, p_path.LastIndexOf("\\") + 1);
        return p_path.Substring(fileNameStartIdx);
    }
	
	/// <summary>
    /// Extracts the name of the file from path, not including the extention.
    /// </summary>
    /// <returns>
    /// The file name.
    /// </returns>
    public static string ExtractFileNameWithoutExtention(string p_path)
    {
        int fileNameStartIdx = Math.Max(p_path.LastIndexOf("/") + 1, p_path.LastIndexOf("\\") + 1);
        int fileNameEndIdx = p_path.LastIndexOf(".");
		if(fileNameEndIdx < fileNameStartIdx)
		{
			fileNameEndIdx = p_path.Length;
		}
        return p_path.Substring(fileNameStartIdx, fileNameEndIdx - fileNameStartIdx);
    }
	
	/// <summary>
    /// Extracts the name of the layout from path.
	/// The format is: "asset_layoutName"
    /// </summary>
    /// <returns>
    /// The file name.
    /// </returns>
    public static string ExtractLayoutNameFromPath(string p_path)
    {
		string rtn = ExtractFileNameWithoutExtention(p_path);
        return rtn.Substring(rtn.IndexOf("_") + 1);
    }

    /// <summary>
    /// Extracts the path to folder from full file path.
    /// </summary>
    /// <returns>
    /// The folder path.
    /// </returns>
    public static string ExtractFolderPathFromFilePath(string p_path)
    {
        string rtn = null;
        if (p_path != null)
        {
            int fileNameStartIdx = Math.Max(p_path.LastIndexOf("/"), p_path.LastIndexOf("\\"));
            if (fileNameStartIdx >= 0)
            {
                rtn = p_path.Substring(0, fileNameStartIdx);
            }
        }

        return rtn;
    }

    /// <summary>
    /// If the path contains folders that does not exist, they will be created in the file system.
    /// </summary>
    /// <param name='p_path'>
    /// Full path to folder on disk.
    /// </param>
    public static void CreateAllDirectoriesInPath(string p_path)
    {
        if (p_path != null)
        {
            //Strip out filename if it exists
            int fileNameStartIdx = Math.Max(p_path.LastIndexOf("/"), p_path.LastIndexOf("\\"));
            if (fileNameStartIdx > 0)
            {
                p_path = p_path.Substring(0, fileNameStartIdx);
                Directory.CreateDirectory(p_path);
            }
        }
    }
    
    /// <summary>
    /// Read file as string array, splits on \n 
    /// </summary>
    public static string[] ReadFileAsStringArray(string p_path)
    {
        string[] rtn = null;
        Debug.Log("FileUtils.ReadFileAsStringArray: " + p_path);
        if (IsFileExists(p_path))
        {
            try
            {
                byte[] utfBytes = File.ReadAllBytes(p_path);
                string utfString = Encoding.UTF8.GetString(utfBytes, 0, utfBytes.Length);
                rtn = utfString.Split('\n');
            }
            catch (Exception e)
            {
                Debug.LogWarning("Error while reading file: " + e.ToString());
            }
        }
        return rtn;
    }

    /// <summary>
    /// Makes a backup of the file then writes all lines passed in to the file.
    /// </summary>
    /// <returns>
    /// True if write was successful.
    /// </returns>
    public static bool WriteAllLinesToFile(string[] p_linesToWrite, string p_path)
    {
        bool rtn = false;
        Debug.Log("FileUtils.WriteAllLinesToFile: " + p_path);
        CreateAllDirectoriesInPath(p_path);

        string copyPath = p_path + "_copy";
		bool backupMade = false;

        // Backup
        if (IsFileExists(p_path))
        {
            //Remove any previous '_copy' file
            try
            {
                File.Delete(copyPath);
                byte[] utfBytes = File.ReadAllBytes(p_path);
                File.WriteAllBytes(copyPath, utfBytes);
                backupMade = true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("FilesUtils failed to copy file with exception: " + e.ToString() + "\nThis exception was catched by IP.");
            }
        }

        //Write it
        string joinedLines = String.Join("\n", p_linesToWrite);

        //Try really hard to write... events might be coming in from different threads
        for (int i = 0; i < 10; ++i)
        {
            try
            {
                File.WriteAllBytes(p_path, Encoding.UTF8.GetBytes(joinedLines));
                rtn = true;
                break;
            }
            catch (Exception e)
            {
                Debug.LogWarning("FilesUtils failed to write all lines with exception: " + e.ToString() + "\nThis exception was catched by IP.");
            }
        }

        //Recover on Failure
        if (!rtn && backupMade)
        {
            try
            {
                File.Delete(p_path);
                byte[] utfBytes = File.ReadAllBytes(copyPath);
                File.WriteAllBytes(p_path, utfBytes);
            }
            catch (Exception){}
        }

        return rtn;
    }

    /// <summary>
    /// Appends all text to a file given an array of lines
    /// </summary>
    /// <returns>
    /// True if the write was succesful.
    /// </returns>
    public static bool AppendAllTextToFile(string[] p_linesToWrite, string p_path)
    {
        bool rtn = true;
        Debug.Log("FileUtils.AppendAllTextToFile: " + p_path);
        CreateAllDirectoriesInPath(p_path);

        //Write it
        string joinedLines = String.Join("\n", p_linesToWrite);

        byte[] newBytes = Encoding.UTF8.GetBytes(joinedLines);
        try
        {
            byte[] fileBytes = null;
            if (IsFileExists(p_path))
            {
                byte[] existingFileBytes = File.ReadAllBytes(p_path);
                fileBytes = new byte[existingFileBytes.Length + newBytes.Length];
                Buffer.BlockCopy(existingFileBytes, 0, fileBytes, 0, existingFileBytes.Length);
                Buffer.BlockCopy(newBytes, 0, fileBytes, existingFileBytes.Length, newBytes.Length);
            }
            else
            {
                fileBytes = newBytes;    
            }

            File.WriteAllBytes(p_path, fileBytes);
        }
        catch (Exception E)
        {
            rtn = false;
            Debug.LogWarning("FilesUtils failed to append all text with exception: " + E.ToString() + "\nThis exception was catched by IP.");
        }

        return rtn;
    }

    /// <summary>
    /// Write all bytes to file.
    /// Warning: This will overwrite the file in p_path.
    /// </summary>
    /// <returns></returns>
    public static bool WriteBytesToFile(byte[] p_bytes, string p_path)
    {
        bool rtn = true;
        Debug.Log("FileUtils.WriteBytesToFile: " + p_path);
        CreateAllDirectoriesInPath(p_path);

        //Write it
        try
        {
            File.WriteAllBytes(p_path, p_bytes);
        }
        catch (Exception E)
        {
            rtn = false;
            Debug.LogWarning("FilesUtils failed to write file with exception: " + E.ToString() + "\nThis exception was catched by IP.");
        }

        return rtn;
    }

    /// <summary>
    /// Copies the files from one directory to another.
    /// Does not copy files that already exist in the destination.
    /// </summary>
    /// <param name="sourceDirName">Source dir name.</param>
    /// <param name="destDirName">Destination dir name.</param>
    /// <param name="copySubDirs">If set to <c>true</c> copy sub dirs.</param>
    public static void DirectoryMove(string sourceDirName, string destDirName, bool copySubDirs)
    {
        Debug.Log("DirectoryMove(" + sourceDirName + "," + destDirName + ")");
        // Get the subdirectories for the specified directory.
        DirectoryInfo dir = new DirectoryInfo(sourceDirName);
        DirectoryInfo[] dirs = dir.GetDirectories();

        if (!dir.Exists)
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: "
                + sourceDirName);
        }

        // If the destination directory doesn't exist, create it.
        if (!Directory.Exists(destDirName))
        {
            Debug.Log("Create directory");
            Directory.CreateDirectory(destDirName);
        }

        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            try
            {
                string temppath = Path.Combine(destDirName, file.Name);
                if (!FilesUtils.IsFileExists(temppath))
                {
                    Debug.Log("Dest file doesn't exist, delete it (" + temppath + ")");
                    file.CopyTo(temppath, false);
                }
            }
            catch (Exception E)
            {
                Debug.Log(E.ToString());
            }
        }

        // If copying subdirectories, copy them and their contents to new location.
        if (copySubDirs)
        {
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                DirectoryMove(subdir.FullName, temppath, copySubDirs);
            }
        }
    }
	
    /// <summary>
    /// Deletes a file.
    /// </summary>
    /// <returns>
    /// <c>true</c> if file was succesfully deleted; otherwise, <c>false</c>
    /// </returns>
    public static bool DeleteFile(string p_path)
    {
        bool rtn = true;
        Debug.Log("FileUtils.DeleteFile: " + p_path);

        try
        {
            File.Delete(p_path);
        }
        catch (Exception E)
        {
            rtn = false;
            Debug.LogWarning("FilesUtils failed to delete file with exception: " + E.ToString() + "\nThis exception was catched by IP.");
        }

        return rtn;
    }

    /// <summary>
    /// Deletes a folder.
    /// This will attempt to delete the folder even if it has files or folders within it
    /// </summary>
    /// <returns>
    /// <c>true</c> if folder was succesfully deleted; otherwise, <c>false</c>
    /// </returns>
    public static bool DeleteFolder(string p_path)
    {
        bool rtn = true;

        try
        {
            Directory.Delete(p_path, true);
        }
        catch (Exception E)
        {
            rtn = false;
            Debug.LogWarning("FilesUtils failed to delete folder: " + p_path + " with exception: " + E.ToString() + "\nThis exception was catched by IP.");
        }

        return rtn;
    }
}
