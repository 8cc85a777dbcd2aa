/*
 * Represents one scan-to-fax job: its generated id, recipient and cover-page fields defaulted from
 * AppConfig, the temp file the scan uploads to, and its JobStatus. Every status change goes
 * through SetStatusLocked under _statusLock. That method refuses changes once the job is
 * completed, failed or canceled, and writes one lifecycle log entry per change or refusal with the
 * time spent in the previous phase. The Try methods make each step happen once: scanning starts
 * only from UNSUBMITTED, the API send only from SCAN_COMPLETED, a cancel only from a cancellable
 * status, and the upload is claimed once through an atomic flag.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ZaltaVel.OSA.Infrastructure;
using WF.SDK.Common;
using WF.SDK.Models;

namespace ZaltaVel.OSA.App
{
    public class OsaFaxJob
    {
        public string JobId            { get; private set; } = "";
        public DateTime CreatedUtc     { get; private set; } = DateTime.UtcNow;
        /// <summary>
        /// This is the MFP's own id for the job, separate from JobId, which this application
        /// generates.
        /// </summary>
        public string MfpJobId         { get; set; } = "";
        public string UploadFileName   { get; set; } = "";
        public List<string> FaxNumbers { get; set; } = new List<string>();
        public string FeedbackEmail    { get; set; } = "";
        public string Subject          { get; set; } = "";
        public string CoverPageFrom    { get; set; } = "";
        public Dictionary<string, string> RecipientNames { get; set; } = new Dictionary<string, string>();
        public string Reference { get; set; } = "";
        public Guid ProductId { get; set; } = Guid.Empty;
        public Guid UserId    { get; set; } = Guid.Empty;

        public MfpJobSettings  JobSettings;
        /// <summary>
        /// Only SetStatusLocked assigns this, so every change is logged and checked against the
        /// terminal statuses.
        /// </summary>
        public JobStatus     JobStatus   { get; private set; }  
        //
        //--- Timers for performance counting ---
        //
        private readonly Stopwatch _jobTimer     = Stopwatch.StartNew();   // total elapsed time for the job (all phases)
        /// <summary>
        /// This timer is restarted on each status change, so its reading is the time spent in the
        /// current status.
        /// </summary>
        private readonly Stopwatch _phaseTimer   = Stopwatch.StartNew();   // total elapsed time for the current phase
        private readonly object    _statusLock   = new object();           // guards JobStatus and the lifecycle log entry written on a change
        //
        public double TotalElapsedMs  => _jobTimer.Elapsed.TotalMilliseconds; // Timer for getting totla elapsed time
        public double PhaseElapsedMs  => _phaseTimer.Elapsed.TotalMilliseconds;      // Timer for each task thats part of the ScanJob to record perfomance counts

        public const string ERR_TERMINAL_STATUS = "TERMINAL_STATUS";
        public const string ERR_NOT_CANCELLABLE = "NOT_CANCELLABLE";
        public const string ERR_SEND_NOT_ALLOWED = "SEND_NOT_ALLOWED";

        public ApiResult<string> ApiResult { get; set; }

        //
        //========================================================================================================================
        //
        public OsaFaxJob()
        {
                // The id is a new lowercase Guid passed through
                // StringHelper.StripStringLeaveAtoZand0to9. The temp file starts with the same
                // name until an extension is added.
                JobId = StringHelper.StripStringLeaveAtoZand0to9(Guid.NewGuid().ToString().ToLower());
                UploadFileName = JobId;
                FeedbackEmail  = AppConfig.DefaultEmail;
                Subject        = AppConfig.DefaultSubject;
                CoverPageFrom  = AppConfig.DefaultCoverPageFrom;

                // A default fax number is pre-filled only when one is configured.
                if(AppConfig.DefaultFax != "") FaxNumbers.Add(AppConfig.DefaultFax);
         }
        //
        //========================================================================================================================
        //
        public bool SetStatus(JobStatus newStatus, OsaDeviceSession sess = null, string reason = null)
        {
            // Public entry for an unconditional change. It still fails on a repeated status or a
            // finished job.
            lock (_statusLock) { return SetStatusLocked(newStatus, sess, reason); }
        }
        //
        // Atomically moves the job into ScanStarted, only when it has not yet been started. Returns false
        // when the job has already been started.
        //
        public bool TryBeginScan(OsaDeviceSession sess = null)
        {
            lock (_statusLock)
            {
                // A repeat call returns false without writing a log entry.
                if (JobStatus != JobStatus.UNSUBMITTED) return false;
                return SetStatusLocked(JobStatus.SCAN_STARTED, sess, "The MFP accepted the job and started scanning.");
            }
        }
        //
        // Atomically cancels the job, provided it is still cancellable. Returns false when the job has
        // moved past the point where a cancel is possible.
        //
        public bool TryCancel(OsaDeviceSession sess = null, string reason = null)
        {
            lock (_statusLock)
            {
                // Cancelling an already canceled job reports success and writes nothing, so
                // repeated cancel requests are harmless.
                if (JobStatus == JobStatus.JOB_CANCELED) return true;
                // A refused cancel is logged as a warning with ERR_NOT_CANCELLABLE and leaves the
                // status unchanged.
                if (!AppConst.CancellableJobStatuses.Contains(JobStatus)) {
                    var rejectEntry = OsaJobLifecycleLog.Create(OsaLifecyclePhase.CANCEL, OsaLifecycleEvent.REJECTED, this, sess);
                    rejectEntry.Result    = OsaLifecycleResult.REJECT;
                    rejectEntry.ErrorCode = ERR_NOT_CANCELLABLE;
                    rejectEntry.Detail    = $"A cancel was refused because the job is {JobStatus}.";
                    OsaJobLifecycleLog.WriteFailure(rejectEntry, LogSeverity.Warning);
                    return false;
                }
                return SetStatusLocked(JobStatus.JOB_CANCELED, sess, reason);
            }
        }
        //
        // Atomically moves a scanned job into the API send phase, so that at most one send is issued.
        //
        public bool TryBeginApiSend(OsaDeviceSession sess = null)
        {
            lock (_statusLock)
            {
                // Moving to FAX_STARTED inside the lock makes a second caller see FAX_STARTED here
                // and be rejected. This is how at most one send is issued.
                if (JobStatus != JobStatus.SCAN_COMPLETED) {
                    var rejectEntry = OsaJobLifecycleLog.Create(OsaLifecyclePhase.API, OsaLifecycleEvent.REJECTED, this, sess);
                    rejectEntry.Result    = OsaLifecycleResult.REJECT;
                    rejectEntry.ErrorCode = ERR_SEND_NOT_ALLOWED;
                    rejectEntry.Detail    = $"The fax was not submitted because the job is {JobStatus}.";
                    OsaJobLifecycleLog.WriteFailure(rejectEntry, LogSeverity.Warning);
                    return false;
                }
                return SetStatusLocked(JobStatus.FAX_STARTED, sess, "The fax is being handed to the WestFax API.");
            }
        }
        //
        private bool SetStatusLocked(JobStatus newStatus, OsaDeviceSession sess, string reason)
        {
            // Callers must already hold _statusLock.
            var prev = JobStatus;
            // A change to the same status is a no-op that returns false without logging.
            if (prev == newStatus) return false;
            // Completed, failed and canceled are terminal. Any later change is refused and logged
            // with ERR_TERMINAL_STATUS.
            if (Finished)
            {
                var rejectEntry = OsaJobLifecycleLog.Create(OsaLifecyclePhase.JOB, OsaLifecycleEvent.REJECTED, this, sess);
                rejectEntry.Result    = OsaLifecycleResult.REJECT;
                rejectEntry.ErrorCode = ERR_TERMINAL_STATUS;
                rejectEntry.Detail    = $"A change to {newStatus} was refused because the job is already {prev}. {reason ?? ""}".Trim();
                OsaJobLifecycleLog.WriteFailure(rejectEntry, LogSeverity.Warning);
                return false;
            }
            // The phase time is read before the restart, so PhaseMs records how long the job
            // stayed in the previous status.
            var phaseMs = PhaseElapsedMs;
            JobStatus = newStatus;
            _phaseTimer.Restart();

            var entry = OsaJobLifecycleLog.Create(OsaLifecyclePhase.JOB, OsaLifecycleEvent.STATUS_CHANGED, this, sess);
            entry.PreviousStatus = prev;
            entry.PhaseMs        = phaseMs;
            entry.Detail         = reason ?? "";
            // A failure is logged at Error severity. Completed and canceled are marked OK. Other
            // changes leave Result unset and are logged as verbose info.
            if (newStatus == JobStatus.JOB_FAILED)
            {
                entry.Result = OsaLifecycleResult.FAIL;
                OsaJobLifecycleLog.WriteFailure(entry, LogSeverity.Error);
            }
            else
            {
                if (Finished) entry.Result = OsaLifecycleResult.OK;
                OsaJobLifecycleLog.Write(entry, LogSeverity.Info, LogVerbocity.Verbose);
            }
            return true;
        }

        public bool Finished {
            // A new array is built on each read. The three statuses listed here are the terminal
            // ones checked by SetStatusLocked.
            get { return new JobStatus[] { JobStatus.JOB_COMPLETED, JobStatus.JOB_FAILED, JobStatus.JOB_CANCELED }.Contains(JobStatus); }
        }
        public bool NotStarted {
            get { return JobStatus == JobStatus.UNSUBMITTED; }
        }
        //
        // An upload may be claimed only once.
        //
        private int _uploadClaimed;
        public bool UploadClaimed => _uploadClaimed != 0;
        //
        // Returns true for the single caller that claims the upload, false for any later attempt.
        //
        public bool TryClaimUpload()
        {
            // The exchange sets the flag from 0 to 1 atomically, so only the first caller sees 0
            // returned. Nothing resets the flag, so a job can be claimed once.
            return Interlocked.CompareExchange(ref _uploadClaimed, 1, 0) == 0;
        }
        //
        //========================================================================================================================
        //
        public string UploadFilePath {
            get {
                // The path follows the current UploadFileName, so EnsureUploadFileExtension should
                // run before the path is used.
                return System.IO.Path.Combine(AppConfig.FullTempPath, UploadFileName);
            }
        }
        //
        //========================================================================================================================
        //
        public void EnsureUploadFileExtension(string extension)
        {
            // An empty or whitespace extension leaves the name unchanged.
            if (string.IsNullOrWhiteSpace(extension)) {
                return;
            }
            // A dot is added when missing, so "pdf" and ".pdf" behave the same.
            var ext = extension.StartsWith(".") ? extension : "." + extension;
            if (string.IsNullOrEmpty(UploadFileName)) {
                UploadFileName = JobId;
            }
            // The ending is compared case-insensitively. For example, "abc.PDF" with "pdf" stays
            // "abc.PDF", while "abc" becomes "abc.pdf".
            if (UploadFileName.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) {
                return;
            }
            UploadFileName += ext;
        }
        //
        //========================================================================================================================
        //
        public List<SelectListItem>  ToNumberList()
        {
            // Each entry uses the raw number as both its text and its value.
            return FaxNumbers.Select(i => new SelectListItem(i, i)).ToList();
        }
        //
        //========================================================================================================================
        //
        public List<string> ToCleanFaxNums()
        {
            // The numbers are cleaned through StringHelper.StripNonNumeric. FaxNumbers itself is
            // left unchanged.
            return FaxNumbers.Select(i => StringHelper.StripNonNumeric(i)).ToList();
        }
        //
        // True when at least one fax number has been provided for the job.
        //
        public bool HasRecipients {
            get {
                if (FaxNumbers == null) return false;
                // A number that cleans down to an empty or whitespace string does not count as a
                // recipient.
                return ToCleanFaxNums().Any(i => !string.IsNullOrWhiteSpace(i));
            }
        }
        //
        //========================================================================================================================
        //
        public List<string>  ToFilePaths()
        {
            // The list holds one entry, the upload file path.
            return new List<string>() { UploadFilePath};
        }
    }
}
