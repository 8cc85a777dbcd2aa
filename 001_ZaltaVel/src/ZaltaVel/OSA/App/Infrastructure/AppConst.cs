using System;
using System.Collections.ObjectModel;
using ZaltaVel.OSA.App;

namespace ZaltaVel.OSA.Infrastructure
{
    public static class AppConst
    {
        /// <summary>
        /// The scan phases: a job may be canceled only until the fax is handed to the service.
        /// </summary>
        public static readonly ReadOnlyCollection<JobStatus> CancellableJobStatuses = Array.AsReadOnly(new[]
        {
            JobStatus.UNSUBMITTED,
            JobStatus.SCAN_STARTED,
            JobStatus.SCAN_COMPLETED,
        });
    }
}
