using System.Threading;
using System.Threading.Tasks;

namespace Belrofen.Common
{
    /// <summary>
    /// Task to be run in a background task runner
    /// </summary>
    public interface ITaskItem
    {
        /// <summary>
        /// Run task ID
        /// </summary>
        string Id { get; }
        /// <summary>
        /// Description of the task
        /// </summary>
        string Description { get; }
        /// <summary>
        /// Run the process
        /// </summary>
        /// <param name="cts"></param>
        /// <returns></returns>
        Task Run(CancellationTokenSource cts);
    }
}
