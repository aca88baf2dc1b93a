using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Autodesk.Factory.Core.AssetService.Utility
{
    public static class TaskExtensions
    {
        /// <summary>Throws on this thread what made the task fail: its one exception as it was thrown, or all of them together.</summary>
        public static void PropagateExceptions(this Task task)
        {
            if (!task.IsFaulted)
                return;
            var exceptions = task.Exception.Flatten().InnerExceptions;
            if (exceptions.Count == 1)
                ExceptionDispatchInfo.Capture(exceptions[0]).Throw();
            throw task.Exception;
        }
    }
}
