/*
 * Turns a task's outcome into a bool, logging a warning that names the caller when the task
 * faulted, was canceled or outlasted an optional Timeout.
 */
using System.Threading.Tasks;
using UnityEngine;

public static class ParseUtils
{
    public static bool CheckTaskSuccess(string functionName, Task task, Timeout timeout = null)
    {
        if (task.IsFaulted)
        {
            Debug.LogWarningFormat("{0} Error {1}", functionName, task.Exception.InnerExceptions[0].Message);
        }
        else if (task.IsCanceled)
        {
            Debug.LogWarningFormat("{0} Canceled {1}", functionName, task.Exception != null ? task.Exception.InnerExceptions[0].Message : string.Empty);
        }
        else if (timeout != null && timeout.HasReached)
        {
            Debug.LogWarningFormat("{0} Timeout", functionName);
        }else
        {
            // Reached only when none of the three checks matched; a null timeout skips the time
            // check.
            return true;
        }
        return false;
    }
}
