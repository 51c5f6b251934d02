/*
 * Declares a course download queue: courses are added one at a time or in bulk, the queue is
 * started and stopped, and QueueRunning reports its state.
 */
using System.Collections.Generic;

namespace BriraTix.Core.Interface
{
    public interface IDownloadQueue
    {
        bool QueueRunning { get; }
        void AddCourseToQueue(IDbCourse course);
        void AddMultipleToQueue(IEnumerable<IDbCourse> courses);
        void Start();
        void Stop();
    }
}
