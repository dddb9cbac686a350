/*
 * Serves as a base for tasks that feed a file's lines one at a time to a subclass's OnLineRead.
 * OnThreadRun only marks the task done; the actual read happens in OnTaskDone, which stops at the
 * first rejected line, records the outcome and then passes the task to the optional callback.
 */
using System;

public abstract class AsyncTaskReadFromFile : AsyncTask
{
    /// <summary>
    /// Return false to stop reading at this line and mark the whole task as failed.
    /// </summary>
    public abstract bool OnLineRead(string p_line);

    public AsyncTaskReadFromFile(string p_absFilePath, Action<AsyncTask> p_onTaskDone)
    {
        absFilePath = p_absFilePath;
        onTaskDone = p_onTaskDone;
    }

    // Properties -----------------------------
    public string absFilePath
    {
        get;
        private set;
    }

    public Action<AsyncTask> onTaskDone
    {
        get;
        private set;
    }

    // Methods --------------------------------
    public override void OnThreadRun()
    {
        SetTaskDone(true);
    }

    public override void OnTaskDone()
    {
        // Stays false when the file yields no array or zero lines, so an empty file counts as a
        // failure.
        bool isSuccess = false;
        string[] lines = FilesUtils.ReadFileAsStringArray(absFilePath);
        if (lines != null)
        {
            for (int i = 0; i < lines.Length; ++i)
            {
                isSuccess = OnLineRead(lines[i]);
                if (isSuccess == false)
                {
                    break;
                }
            }
        }
        // Overwrites the earlier success flag from OnThreadRun with the real outcome before the
        // callback can inspect this task.
        SetTaskDone(isSuccess);

        if (onTaskDone != null)
        {
            onTaskDone(this);
        }
    }
}
