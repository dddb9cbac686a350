using System;
 
public abstract class AsyncTask {
	private bool isStarted;
	private bool isDone;
	private bool isSuccess;

	/// <summary>
    /// Locks feature can be used within this method
    /// </summary>
	public abstract void OnThreadRun();  // do time-consuming stuff here. This will be called in a new thread.

	/// <summary>
    /// Do not lock anything, or the whole application will be stuck,
    /// as the action is supposed to be called from the main thread while on "Update()".
    /// </summary>
	public abstract void OnTaskDone();   // define the action to do when the task is done.
	
	// Constructor
	public AsyncTask() {
		this.isStarted = false;
		this.isDone    = false;
		this.isSuccess = false;
	}
	
	// Public methods
	public bool IsStarted() {
		return this.isStarted;
	}
   	
	public bool IsDone() {
		return this.isDone;
	}
    	
	public bool IsSuccess() {
		return this.isSuccess;
	}
    	
	protected void SetTaskDone(bool p_isSuccess) {
		isDone      = true;
		this.isSuccess = p_isSuccess;
	}
    	
	public void ThreadRun() {
		isStarted = true;
		
		OnThreadRun();
	}
}

public class AsyncTaskAppendLinesToFile : AsyncTask {
	private string[]     lines;
	private string       absFilePath;
	private Action<bool> actionOnFinishTask;
	
	public AsyncTaskAppendLinesToFile(string[] p_lines, string p_absFilePath, Action<bool> p_actionOnFinishTask) {
		lines             = p_lines;
		absFilePath       = p_absFilePath;
		actionOnFinishTask = p_actionOnFinishTask;
	}
	
	public override void OnThreadRun() {
		FilesUtils.CreateAllDirectoriesInPath(absFilePath);
		bool isSuccess = FilesUtils.AppendAllTextToFile(lines, absFilePath);
		SetTaskDone(isSuccess);
	}
	
	public override void OnTaskDone() {
		if(actionOnFinishTask != null) {
			actionOnFinishTask(IsSuccess());
		}
	}
}
