using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// The Possible Status Of a Job
    /// </summary>
    public enum JobStatus
    {
        /// <summary>
        /// Not Submitted
        /// </summary>
        [DisplayName("Not Submitted", "The fax job was not started.")]
        UNSUBMITTED = 0,

        /// <summary>
        /// Starting the scan job
        /// </summary>
        [DisplayName("Transferring", "Receiving the scanned document.")]
        SCAN_STARTED = 1,

        /// <summary>
        /// The Scan Job Completed
        /// </summary>
        [DisplayName("Document Received", "Preparing the fax.")]
        SCAN_COMPLETED = 2,

        /// <summary>
        /// Faxing was Started
        /// </summary>
        [DisplayName("Submitting", "Submitting the fax.")]
        FAX_STARTED = 3,

        /// <summary>
        /// the Job Completed
        /// </summary>
        [DisplayName("Job Complete", "The fax was submitted.")]
        JOB_COMPLETED = 4,

        /// <summary>
        /// The Job Failed
        /// </summary>
        [DisplayName("Job Failed", "The Fax job Failed.")]
        JOB_FAILED = 5,

        /// <summary>
        /// The Job was Canceled
        /// </summary>
        [DisplayName("Job Canceled", "The Fax job was Canceled.")]
        JOB_CANCELED = 6,
    }
}
