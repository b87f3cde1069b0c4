using Belrofen.Common;
using System.Threading;
using System;

namespace Belrofen.Reserva.WorkerService.Services
{
    /// <summary>
    /// Wrapper class to add an Id to an existing task item
    /// instance.
    /// </summary>
    public class ManagedTask : IDisposable, IEquatable<ManagedTask>
    {
        #region Public Enums
        public enum Status
        {
            Unknown,
            NotRun,
            Running,
            Success,
            Failure,
            Cancelled
        }

        #endregion Public Enums

        #region Public Constructor

        /// <summary>
        /// Id is read once from the task item here. Later changes to the item's Id are not
        /// reflected.
        /// </summary>
        public ManagedTask(ITaskItem taskItem, DateTime? nextDue = null, TimeSpan? polllingPeriod = null)
        {
            if (taskItem == null)
            {
                throw new ArgumentNullException(nameof(taskItem));
            }

            Id = taskItem.Id;
            Task = taskItem;
            NextDue = nextDue;
            PollingPeriod = polllingPeriod;
        }

        public ManagedTask(ManagedTask existingTask, DateTime? nextDue = null)
        {
            if (existingTask == null)
            {
                throw new ArgumentNullException(nameof(existingTask));
            }

            Task = existingTask.Task;
            Id = existingTask.Id;
            PollingPeriod = existingTask.PollingPeriod;
            // The copy gets its own linked source. Cancelling the original cancels the copy, but
            // not the reverse, and each instance disposes only its own source.
            CTS = existingTask.CTS != null ? CancellationTokenSource.CreateLinkedTokenSource(existingTask.CTS.Token) : null;
            Removed = existingTask.Removed;
            LastStatus = existingTask.LastStatus;
            // A null nextDue keeps the existing due time, so passing nothing makes a copy with the
            // same schedule.
            NextDue = nextDue ?? existingTask.NextDue;
        }
        #endregion Public Constructor

        #region Public Properties

        /// <summary>
        /// Regular TaskItem
        /// </summary>
        public ITaskItem Task { get; }

        /// <summary>
        /// On start/resume, the periodic worker service sets this with the
        /// time at which the next run should start.
        /// </summary>
        public DateTime? NextDue { get; }

        /// <summary>
        /// Set when configuring the service. Usually a test value
        /// while debugging.
        /// </summary>
        public TimeSpan? PollingPeriod { get; }

        /// <summary>
        /// Used if a task needs to be cancelled (e.g. removed).
        /// </summary>
        public CancellationTokenSource CTS { get; set; }

        /// <summary>
        /// Flags a task as removed. The periodic worker service
        /// will clean it up on its next wake-up.
        /// </summary>
        public bool Removed { get; set; }

        /// <summary>
        /// Return true if the associated task is running.
        /// </summary>
        public bool Running
        {
            get
            {
                // Derived only from LastStatus, so whoever sets the status controls this flag.
                return LastStatus == Status.Running;
            }
        }

        /// <summary>
        /// Returns the last status set on the task.
        /// </summary>
        public Status LastStatus { get; set; } = Status.NotRun;

        /// <summary>
        /// Id from the task item.
        /// </summary>
        public string Id { get; }

        #endregion Public Properties

        #region Public Methods

        public bool Equals(ManagedTask other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // A derived type never equals a base instance with the same values.
            if (other.GetType() != GetType())
            {
                return false;
            }

            // NextDue and PollingPeriod compare by value, and two nulls are equal. CTS, Removed and
            // LastStatus are left out, so changing them keeps the hash stable.
            return Id?.Equals(other.Id) == true &&
                Nullable.Equals(NextDue, other.NextDue) &&
                Nullable.Equals(PollingPeriod, other.PollingPeriod);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ManagedTask);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Id, NextDue, PollingPeriod);
        }

        /// <summary>
        /// Used in debugging.
        /// </summary>
        public override string ToString()
        {
            return Id ?? "_";
        }
        #endregion Public Methods

        #region IDisposble

        #region Private

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only the source held at disposal time is disposed. A source replaced earlier
                    // through the setter is not.
                    CTS?.Dispose();
                }


                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion Private
        #endregion IDisposble
    }
}
