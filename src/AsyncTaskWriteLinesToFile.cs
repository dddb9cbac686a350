/*
 * Writes an array of lines to a file after a folder-creation step, then reports the write's
 * outcome to an optional callback.
 */
using System;

public class AsyncTaskWriteLinesToFile : AsyncTask
{
    public AsyncTaskWriteLinesToFile(string[] p_lines, string p_absFilePath, Action<bool> p_actionOnFinishTask)
    {
        lines = p_lines;
        absFilePath = p_absFilePath;
        actionOnFinishTask = p_actionOnFinishTask;
    }

    private string[] lines;
    private string absFilePath;
    private Action<bool> actionOnFinishTask;

    public override void OnThreadRun()
    {
        // initialize
        FilesUtils.CreateAllDirectoriesInPath(absFilePath);
        // Only the write's result decides success; the folder-creation call's result is ignored.
        bool isSuccess = FilesUtils.WriteAllLinesToFile(lines, absFilePath);

        // done
        SetTaskDone(isSuccess);
    }

    /// <summary>
    /// Forwards the flag stored by SetTaskDone in OnThreadRun.
    /// </summary>
    public override void OnTaskDone()
    {
        if (actionOnFinishTask != null)
        {
            actionOnFinishTask(IsSuccess());
        }
    }
}
