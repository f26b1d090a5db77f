/*
 * Runs action once on a task after sleeping milliSeconds; the caller returns at once and never
 * sees exceptions thrown by action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SyreTia.Utility
{
    public class TaskUtil
    {
        public static void DelayExecution(int milliSeconds, Action action)
        {
            var task = Task.Factory.StartNew(() =>
            {
                Thread.Sleep(milliSeconds);
                action();
            }); 
        }
    }
}
