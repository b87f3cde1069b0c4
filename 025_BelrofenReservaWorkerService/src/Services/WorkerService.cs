using System.Diagnostics.CodeAnalysis;
using Belrofen.Common;
using Belrofen.Model;
using Belrofen.Reserva.Common;
using Serilog;

namespace Belrofen.Reserva.WorkerService.Services
{
    /// <summary>
    /// Comparer class for sorting based on the <see cref="ManagedTask.NextDue"/> property
    /// </summary>
    class TaskComparer : IComparer<ManagedTask>
    {
        /// <summary>
        /// Nulls are ordered after every task.
        /// </summary>
        public int Compare([AllowNull] ManagedTask x, [AllowNull] ManagedTask y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return 1;
            }
            if (y == null) return -1;

            var diff = Nullable.Compare(x.NextDue, y.NextDue);
            if (diff != 0) return diff;

            //Ensure we have consistent order for items at the same run time by comparing the task IDs
            return x.Id.CompareTo(y.Id);
        }
    }

    class SortedTasks : SortedSet<ManagedTask>
    {
        public SortedTasks() : base(new TaskComparer())
        {
        }

        /// <summary>
        /// Tests whether a task currently exists
        /// </summary>
        /// <param name="item">Task to add</param>
        /// <returns>True if the item already exists</returns>
        public override bool Contains(ManagedTask item)
        {
            return this.Any(i => i.Id == item.Id);
        }
    }

    static class TaskListExtensions
    {
        /// <summary>
        /// Marks the given waiting tasks removed, cancels them and takes them out of the list; null
        /// means all. The selection may be a query over this list, so it is read out first.
        /// </summary>
        public static void RemoveTasks(this SortedTasks tasks, IEnumerable<ManagedTask>? which)
        {
            foreach (var t in (which ?? tasks).ToList())
            {
                t.Removed = true;
                t.CTS?.Cancel();
                tasks.Remove(t);
            }
        }

        /// <summary>
        /// Marks the given running tasks removed, so they are not requeued, cancels them and takes
        /// them out of the list; null means all.
        /// </summary>
        public static void RemoveTasks(this Dictionary<string, ManagedTask> tasks, IEnumerable<ManagedTask>? which)
        {
            foreach (var t in (which ?? tasks.Values).ToList())
            {
                t.Removed = true;
                t.CTS?.Cancel();
                tasks.Remove(t.Id);
            }
        }
    }
}
