using WF.SDK.Common;
using WF.SDK.Mgt.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace ZaltaVel.OSA.App.Controllers
{
	[ApiController]
	[Route("/[controller]")]            // As a param this is interpretted as: http://scanfileupload/
	[Route("/[controller]/{jobId?}")]   // As a param this is interpretted as: http://scanfileupload/{jobId}
	public class ScanFileUploadController : ControllerBase
	{
		private const string MODNAME = "ScanFileUploadController";

		// Validation codes the device client switches on.  These must stay in
		// sync with OsaDeviceHelper.UploadCodeMeaning and the other OSA back
		// ends so a 4xx status is emitted for a hard reject and a TCP reset for
		// a genuine network failure.
		private const string ERR_NO_JOB_ID = "NO_JOB_ID";
		private const string ERR_NO_SESSION = "NO_SESSION";
		private const string ERR_NO_JOB = "NO_JOB";
		private const string ERR_JOB_CANCELED = "JOB_CANCELED";
		private const string ERR_JOB_FINISHED = "JOB_ALREADY_FINISHED";
		private const string ERR_DUPLICATE_UPLOAD = "DUPLICATE_UPLOAD";
		private const string ERR_MISSING_RECIPIENTS = "MISSING_RECIPIENTS";
		private const string ERR_NO_FILE = "NO_FILE";
		private const string ERR_SAVE_FAILED = "SAVE_FAILED";

		[HttpPost]
		[RequestSizeLimit(1073741824)]
		[DisableRequestSizeLimit]
		public void Post(string jobId = null)
		{
			var timer = Stopwatch.StartNew();
			try
			{
				AppLog.WriteLine("Receiving Scan File.  Jobid: " + jobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);

				HttpRequest request = HttpContext.Request;
				if (String.IsNullOrEmpty(jobId))
				{
					AppLog.WriteLine("No jobId was provided.", MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					Reject(null, null, jobId, ERR_NO_JOB_ID, "No jobId was provided.", StatusCodes.Status400BadRequest, timer);
					return;
				}
				OsaDeviceSession sess = null;
				OsaFaxJob job = null;
				try
				{
					sess = AppCache.GetSessionByJobId(jobId);
					job = sess.GetFaxJob(jobId);
				}
				catch (Exception e)
				{
					AppLog.WriteLine(e, MODNAME, "", LogSeverity.Error);
				}
				if (sess == null)
				{
					AppLog.WriteLine("No OsaDeviceSession Found.  Jobid: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					Reject(null, null, jobId, ERR_NO_SESSION, "No session matched the jobId.", StatusCodes.Status404NotFound, timer);
					return;
				}
				if (job == null)
				{
					AppLog.WriteLine("No OsaFaxJob Found.  Jobid: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					Reject(null, sess, jobId, ERR_NO_JOB, "No job matched the jobId.", StatusCodes.Status404NotFound, timer);
					return;
				}
				OsaJobLifecycleLog.Write("UPLOAD", "STARTED", job, sess, null);

				if (job.JobStatus == JobStatus.JOB_CANCELED)
				{
					AppLog.WriteLine("Job was canceled.  Jobid: " + jobId, MODNAME, LogSeverity.Warning, LogVerbocity.Quiet);
					Reject(job, sess, jobId, ERR_JOB_CANCELED, "The job was canceled before the file arrived.", StatusCodes.Status409Conflict, timer);
					return;
				}
				if (job.Finished)
				{
					AppLog.WriteLine("Job is already finished.  Jobid: " + jobId + " Status: " + job.JobStatus, MODNAME, LogSeverity.Warning, LogVerbocity.Quiet);
					Reject(job, sess, jobId, ERR_JOB_FINISHED, "The job already reached a terminal status.", StatusCodes.Status409Conflict, timer);
					return;
				}
				if (!job.HasRecipients)
				{
					// Submitting a file with no FaxNumbers can never succeed,
					// so fail fast instead of sending dead air.
					AppLog.WriteLine("Job has no fax numbers.  Jobid: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					Reject(job, sess, jobId, ERR_MISSING_RECIPIENTS, "The job has no fax numbers, so it can never be sent.", StatusCodes.Status400BadRequest, timer);
					job.SetStatus(JobStatus.JOB_FAILED, sess, "No fax numbers were applied to the job before the scan was uploaded.");
					return;
				}
				if (!job.TryClaimUpload())
				{
					AppLog.WriteLine("A scan file was already uploaded for this job.  Jobid: " + jobId, MODNAME, LogSeverity.Warning, LogVerbocity.Quiet);
					Reject(job, sess, jobId, ERR_DUPLICATE_UPLOAD, "A scan file was already accepted for this job.", StatusCodes.Status409Conflict, timer);
					return;
				}
				try
				{
					if (!LoadFile(request, sess, job, timer))
					{
						// LoadFile() gets its own say in the job's status.
						// Throwing here as well runs the mop-up below and
						// shows the device a second, unrelated reason for the
						// same upload.
						if (job.Finished) return;

						throw new Exception("LoadFile() failed in:" + MODNAME);
					}
					UpdateJobWithDefaults(sess, job);
					SendFaxInNewThread(sess, job);
				}
				catch (Exception e)
				{
					AppLog.WriteLine(e, MODNAME, "", LogSeverity.Error);

					// An upload that fails partway through must not leave the
					// job non-terminal.
					job.SetStatus(JobStatus.JOB_FAILED, sess, "The scan file could not be received.");
				}
				return;
			}
			finally
			{
				Trace.WriteLine("ScanFileUpload (Post): took " + timer.Elapsed.TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
			}
		} // Post()

		private bool LoadFile(HttpRequest request, OsaDeviceSession sess, OsaFaxJob job, Stopwatch timer)
		{
			try
			{
				IFormFileCollection fileCollection = request.Form.Files;
				if (fileCollection.Count == 0 || fileCollection[0].Length == 0)
				{
					Reject(job, sess, job.JobId, ERR_NO_FILE, "No file was found on the request.", StatusCodes.Status400BadRequest, timer);
					job.SetStatus(JobStatus.JOB_FAILED, sess, "No file was found on the upload request.");
					AppLog.WriteLine("No file was found on the HttpRequest. Jobid: " + job.JobId, MODNAME, LogSeverity.Warning, LogVerbocity.Quiet);
					return false;
				}
				// SetStatus() refuses the write once a job is terminal, so a
				// scan that arrives after its job was canceled must not be
				// saved, submitted, and billed -- and must not be confused with
				// a file that failed to save.
				if (!job.SetStatus(JobStatus.SCAN_COMPLETED, sess, "The scanned file arrived.") && job.JobStatus != JobStatus.SCAN_COMPLETED)
				{
					Reject(job, sess, job.JobId, ERR_JOB_CANCELED, "The job was canceled while the scan file was being received.", StatusCodes.Status409Conflict, timer);
					AppLog.WriteLine("Job was canceled while the file was being received. Jobid: " + job.JobId + " Status: " + job.JobStatus, MODNAME, LogSeverity.Warning, LogVerbocity.Quiet);
					return false;
				}
				var file = fileCollection[0];
				using (var localfile = new FileStream(job.UploadFilePath, FileMode.Create, FileAccess.Write))
				{
					file.CopyTo(localfile);
				}
				OsaLifecycleEntry savedEntry = OsaJobLifecycleLog.Create("UPLOAD", "SAVED", job, sess, null);
				savedEntry.Result = "OK";
				savedEntry.FileBytes = file.Length;
				savedEntry.PhaseMs = timer.Elapsed.TotalMilliseconds;
				OsaJobLifecycleLog.Write(savedEntry, LogSeverity.Info, LogVerbocity.Verbose);
				AppLog.WriteLine("File was uploaded successfully. Jobid: " + job.JobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
				return true;
			}
			catch (Exception e)
			{
				AppLog.WriteLine(e, MODNAME, "", LogSeverity.Error);
				Reject(job, sess, job.JobId, ERR_SAVE_FAILED, e.GetType().Name + ": " + e.Message, StatusCodes.Status500InternalServerError, timer);
				return false;
			}
		}

		private static void UpdateJobWithDefaults(OsaDeviceSession sess, OsaFaxJob job)
		{
			AppLog.WriteLine("Updating JobDefaults. Jobid: " + job.JobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
			try
			{
				MfpConfig devConfig = sess.OsaDevice.MfpConfig;
				if (devConfig != null)
				{
					job.ProductId = devConfig.DefaultProductId;
					job.UserId = devConfig.DefaultUserId;
				}
				if (job.ProductId == Guid.Empty)
				{
					job.ProductId = AppConfig.AdminConfig.DefaultProdId;
				}
				if (job.UserId == Guid.Empty)
				{
					job.UserId = AppConfig.AdminConfig.DefaultUserId;
				}
			}
			catch (Exception e)
			{
				AppLog.WriteLine(e, MODNAME, "", LogSeverity.Error);
			}
		}

		private static void SendFaxInNewThread(OsaDeviceSession sess, OsaFaxJob job)
		{
			Task.Run(() => SendFax(sess, job));
		}

		// Once the PrireNia API accepts the fax the job reaches its terminal
		// state, so the device's output poller notifies the user instead of
		// looping forever.
		private static void SendFax(OsaDeviceSession sess, OsaFaxJob job)
		{
			Stopwatch timer = Stopwatch.StartNew();
			try
			{
				OsaLifecycleEntry submitEntry = OsaJobLifecycleLog.Create("API", "SUBMIT_STARTED", job, sess, null);
				submitEntry.RecipientCount = job.FaxNumbers != null ? job.FaxNumbers.Count : 0;
				OsaJobLifecycleLog.Write(submitEntry, LogSeverity.Info, LogVerbocity.Verbose);

				job.ApiResult = AppApi.SendFax(sess, job);
				if (!job.ApiResult.Success && job.ApiResult.ErrorString == "SEND_NOT_ALLOWED")
				{
					// The fax was not submitted because the job is not in a
					// sendable state; the status is logged for diagnosis.
					AppLog.WriteLine("The fax was not submitted. Jobid: " + job.JobId + " Status: " + job.JobStatus, MODNAME, LogSeverity.Warning, LogVerbocity.Quiet);
					return;
				}
				if (job.ApiResult.Success)
				{
					AppLog.WriteLine("API Submission successful. Jobid: " + job.JobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
					OsaLifecycleEntry okEntry = OsaJobLifecycleLog.Create("API", "SUBMIT_COMPLETED", job, sess, null);
					okEntry.Result = "OK";
					okEntry.PhaseMs = timer.Elapsed.TotalMilliseconds;
					okEntry.RecipientCount = job.FaxNumbers != null ? job.FaxNumbers.Count : 0;
					okEntry.PrireNiaJobId = job.ApiResult.Result ?? "";
					OsaJobLifecycleLog.Write(okEntry, LogSeverity.Info, LogVerbocity.Verbose);
					job.SetStatus(JobStatus.JOB_COMPLETED, sess, "The PrireNia API accepted the fax.");
				}
				else
				{
					AppLog.WriteLine("SendFax failed. Jobid: " + job.JobId + " Result: " + job.ApiResult.ErrorString, MODNAME, LogSeverity.Error);
					OsaLifecycleEntry failedEntry = OsaJobLifecycleLog.Create("API", "SUBMIT_FAILED", job, sess, null);
					failedEntry.PhaseMs = timer.Elapsed.TotalMilliseconds;
					failedEntry.RecipientCount = job.FaxNumbers != null ? job.FaxNumbers.Count : 0;
					failedEntry.Detail = job.ApiResult.ErrorString ?? "";
					OsaJobLifecycleLog.WriteFailure(failedEntry, LogSeverity.Error);
					job.SetStatus(JobStatus.JOB_FAILED, sess, "The PrireNia API rejected the fax.");
				}
				return;
			}
			catch (Exception e)
			{
				AppLog.WriteLine("SendFax Api call failed. Jobid: " + job.JobId + " Error: " + e, MODNAME, LogSeverity.Error);
				OsaLifecycleEntry failedEntry = OsaJobLifecycleLog.Create("API", "SUBMIT_FAILED", job, sess, null);
				failedEntry.PhaseMs = timer.Elapsed.TotalMilliseconds;
				failedEntry.ErrorCode = e.GetType().Name;
				failedEntry.Detail = e.Message;
				OsaJobLifecycleLog.WriteFailure(failedEntry, LogSeverity.Error);
				job.SetStatus(JobStatus.JOB_FAILED, sess, "The PrireNia API call threw an exception.");
				return;
			}
			finally
			{
				Trace.WriteLine("ScanFileUpload.SendFax: took " + timer.Elapsed.TotalMilliseconds.ToString("n1") + "ms. JobId: " + job?.JobId);
			}
		}

		private void Reject(OsaFaxJob job, OsaDeviceSession sess, string jobId, string errorCode, string detail, int statusCode, Stopwatch timer)
		{
			// StatusCodes.Status400BadRequest etc. carry the real codes:
			//	400 Bad request -- error with the request (e.g. missing files).
			//	404 Not found
			//	409 Conflict
			// These must stay in sync with OsaDriver.OsaDeviceHelper.UploadCodeMeaning
			// so the device logs what actually happened.
			HttpContext.Response.StatusCode = statusCode;
			OsaLifecycleEntry entry = OsaJobLifecycleLog.Create("UPLOAD", "REJECTED", job, sess, jobId);
			entry.Result = "REJECT";
			entry.ErrorCode = errorCode;
			entry.Detail = detail;
			entry.Add("httpStatus", statusCode.ToString());
			if (timer != null) entry.PhaseMs = timer.Elapsed.TotalMilliseconds;
			OsaJobLifecycleLog.WriteFailure(entry, LogSeverity.Error);
		}

	} // class ScanFileUploadController
}
