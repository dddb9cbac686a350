/*
 * Queues async tasks that arrive in MessageAsyncAction messages and runs them from Unity's Update
 * loop. A new task waits in the pending list until the next update moves it to the processing
 * list, so a task added during processing waits for the following update. Each update starts a
 * thread for every unstarted task, then calls OnTaskDone for finished tasks on the main thread and
 * drops them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;

public class GlobalAsyncActions : MonoBehaviour, IMessageObserver {

    private List<AsyncTask> ioActionsToProcess = new List<AsyncTask>();
    private List<AsyncTask> ioActionsBeingProcessed = new List<AsyncTask>();

    void IMessageObserver.OnMessage(IMessage p_msg)
    {
        Type type = p_msg.GetType();

        // Only MessageAsyncAction messages are queued; messages of any other type are ignored.
        if (type == typeof(MessageAsyncAction))
        {
            MessageAsyncAction casted = p_msg as MessageAsyncAction;

            ioActionsToProcess.Add(casted.asyncAction);
        }
    }

    void OnApplicationQuit()
    {
        // Queued tasks are dropped on quit, but threads that are already running are not stopped
        // here.
        ioActionsToProcess.Clear();
        ioActionsBeingProcessed.Clear();
    }

    void Awake()
    {
        // Keeps this object alive across scene loads, so queued tasks still get processed.
        DontDestroyOnLoad(this);

        MessageDispatcher.Instance.attachObserver(this, typeof(MessageAsyncAction));
    }

    void Start()
    {

    }

    void Update()
    {
        UpdateAsyncActions();
    }

    public void UpdateAsyncActions()
    {
        //Add Tasks to process and leave it to the other queue...
        if (ioActionsToProcess.Count > 0)
        {
            for (int i = 0; i < ioActionsToProcess.Count; ++i)
            {
                AsyncTask task = ioActionsToProcess[i];

                ioActionsBeingProcessed.Add(task);
            }

            ioActionsToProcess.Clear();
        }
        //Process tasks...

        if (ioActionsBeingProcessed.Count > 0)
        {
            //Async execution of the jobs...
            for (int i = 0; i < ioActionsBeingProcessed.Count; ++i)
            {
                AsyncTask task = ioActionsBeingProcessed[i];

                if (task.IsStarted() == false)
                {
                    // Each unstarted task runs its ThreadRun on a new thread.
                    Thread newThread = new Thread(task.ThreadRun);
                    newThread.Start();
                }

            }

            //Main thread finish that...
            for (int i = 0; i < ioActionsBeingProcessed.Count; ++i)
            {
                AsyncTask task = ioActionsBeingProcessed[i];

                // OnTaskDone runs on the main thread, before the task is removed below.
                if (task.IsDone())
                {
                    task.OnTaskDone();
                }

            }

            //Clean the execution of the jobs...
            for (int i = ioActionsBeingProcessed.Count - 1; i >= 0; --i)
            {
                AsyncTask task = ioActionsBeingProcessed[i];
                if (task.IsDone())
                {
                    // The loop walks backwards so RemoveAt does not shift the indices it has yet
                    // to visit.
                    ioActionsBeingProcessed.RemoveAt(i);
                }
            }
        }

    }
}
