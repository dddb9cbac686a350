/*
 * Creates the folders of the target path, writes the byte array to the file and reports the
 * write's outcome to an optional callback.
 */
using System;

public class AsyncTaskWriteBytesToFile : AsyncTask
{
    public AsyncTaskWriteBytesToFile(byte[] p_bytes, string p_absFilePath, Action<bool> p_actionOnFinishTask)
    {
        bytes = p_bytes;
        absFilePath = p_absFilePath;
        actionOnFinishTask = p_actionOnFinishTask;
    }

    private byte[] bytes;
    private string absFilePath;
    private Action<bool> actionOnFinishTask;

    public override void OnThreadRun()
    {
        // initialize
        FilesUtils.CreateAllDirectoriesInPath(FilesUtils.ExtractFolderPathFromFilePath(absFilePath));
        // The task result reflects only the write; the folder-creation step's outcome is not
        // checked.
        bool isSuccess = FilesUtils.WriteBytesToFile(bytes, absFilePath);

        // done
        SetTaskDone(isSuccess);
    }

    /// <summary>
    /// Passes on the success flag stored by SetTaskDone in OnThreadRun.
    /// </summary>
    public override void OnTaskDone()
    {
        if (actionOnFinishTask != null)
        {
            actionOnFinishTask(IsSuccess());
        }
    }
}
