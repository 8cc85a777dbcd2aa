/*
 * Receives fax parameters for an existing OSA fax job and merges them into that job. Both handlers
 * find the session through AppCache by jobId, take the job from that session, and refuse jobs that
 * are finished or whose upload is claimed. They then merge the email, subject and fax numbers into
 * the job. GET reads these values from the query string and answers nothing. POST reads a JSON
 * body, also fills recipient names and duplex settings, and returns a status that carries a
 * validation code. Each POST rejection is written to OsaJobLifecycleLog, and both handlers trace
 * their elapsed time in a finally block.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using Microsoft.AspNetCore.Http;
using WF.SDK.Mgt.Models;
using WF.SDK.Common;
using WF.SDK.Fax;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;

namespace ZaltaVel.OSA.App.Controllers
{
	[ApiController]
	[Route("/[controller]")]            // As a param this is interpretted as: http://faxparam/
	[Route("/[controller]/{jobId?}")]   // As a param this is interpretted as: http://faxparam/{jobId}
	public class FaxParamController : BaseOsaController
	{
		// Validation codes the device client switches on.  These must stay in
		// sync with OsaDriver.OsaDeviceHelper and the other OSA back ends.
		private const string ERR_NO_JOB_ID = "NO_JOB_ID";
		private const string ERR_NO_SESSION = "NO_SESSION";
		private const string ERR_NO_JOB = "NO_JOB";
		private const string ERR_JOB_NOT_ACCEPTING_PARAMS = "JOB_NOT_ACCEPTING_PARAMS";
		private const string ERR_BODY_READ_FAILED = "BODY_READ_FAILED";
		private const string ERR_EMPTY_BODY = "EMPTY_BODY";
		private const string ERR_PARSE_FAILED = "PARSE_FAILED";
		private const string ERR_NULL_JSON = "NULL_JSON";
		private const string ERR_MISSING_FAX_NUMBERS = "MISSING_FAX_NUMBERS";

		public override string MODNAME => "FaxParamController";

		/// <summary>
		/// The action returns void, so every outcome, including a missing jobId, session or job,
		/// gives an empty success response to the caller; failures show up only in AppLog.
		/// </summary>
		[HttpGet]
		public void Get(string jobId = null)
		{
			var startTime = DateTime.Now;
			try
			{
				AppLog.WriteLine(MODNAME + " Get() Called. Jobid: " + jobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
				HttpRequest request = HttpContext.Request;
				if (string.IsNullOrEmpty(jobId))
				{
					AppLog.WriteLine("No jobId was provided.", MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					return;
				}
				OsaDeviceSession sess = null;
				OsaFaxJob job = null;
				// The lookup is wrapped so that a throw from either call, such as GetFaxJob on a
				// null session, is logged and falls through to the null checks below instead of
				// escaping.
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
					AppLog.WriteLine("No matching session was found matching jobId: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					return;
				}
				if (job == null)
				{
					AppLog.WriteLine("No matching job was found matching jobId: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					return;
				}
				// As in Post, a terminal job never accepts parameters.
				if (job.Finished || job.UploadClaimed)
				{
					AppLog.WriteLine("The job is no longer accepting parameters. JobId: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					return;
				}
				if (request.Query.ContainsKey("email"))
				{
					job.FeedbackEmail = request.Query["email"];
				}
				if (request.Query.ContainsKey("subject"))
				{
					job.Subject = request.Query["subject"];
				}
				if (request.Query.ContainsKey("faxNumbers"))
				{
					// The value is split on '|' and empty pieces are dropped, so "123||456" gives
					// "123" and "456"; numbers already on the job are skipped, so repeated calls
					// add to the list rather than replace it.
					var numbers = request.Query["faxNumbers"].ToString().Split("|")
						.Where(x => !string.IsNullOrEmpty(x)).ToList();
					if (job.FaxNumbers != null)
					{
						job.FaxNumbers.AddRange(numbers.Where(number => !job.FaxNumbers.Contains(number)));
					}
					else
					{
						job.FaxNumbers = numbers;
					}
				}
				return;
			}
			finally
			{
				// This runs on every return path, including the early returns, so each call is
				// traced with its duration.
				Trace.WriteLine("FaxParam (Get): took " + (DateTime.Now - startTime).TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
			}
		}

		/// <summary>
		/// The checks run in a fixed order, each with its own status and code: no jobId gives 400,
		/// no session or no job gives 404, a terminal job gives 409, an unreadable body gives 400,
		/// and no usable fax numbers gives 400.
		/// </summary>
		[HttpPost]
		public async Task<IActionResult> Post(string jobId = null)
		{
			Stopwatch timer = Stopwatch.StartNew();
			try
			{
				AppLog.WriteLine(MODNAME + " Post() Called. Jobid: " + jobId, MODNAME, LogSeverity.Info, LogVerbocity.Verbose);
				HttpRequest request = HttpContext.Request;
				if (string.IsNullOrEmpty(jobId))
				{
					AppLog.WriteLine("No jobId was provided.", MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					LogRejected(null, null, null, ERR_NO_JOB_ID, "No jobId was provided.", timer);
					return BadRequest(ERR_NO_JOB_ID);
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
					AppLog.WriteLine("No matching session was found matching jobId: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					LogRejected(null, null, jobId, ERR_NO_SESSION, "No session matched the jobId.", timer);
					return NotFound(ERR_NO_SESSION);
				}
				if (job == null)
				{
					AppLog.WriteLine("No matching job was found matching jobId: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					LogRejected(null, sess, jobId, ERR_NO_JOB, "No job matched the jobId.", timer);
					return NotFound(ERR_NO_JOB);
				}
				// RECEIVED is logged as soon as the job is found and before the terminal check, so
				// a rejected terminal job still shows a RECEIVED entry ahead of its REJECTED one.
				OsaJobLifecycleLog.Write("PARAMS", "RECEIVED", job, sess, null);

				// A terminal job never accepts parameters.
				if (job.Finished || job.UploadClaimed)
				{
					LogRejected(job, sess, jobId, ERR_JOB_NOT_ACCEPTING_PARAMS,
						"The job is no longer accepting parameters.", timer);
					return Conflict(ERR_JOB_NOT_ACCEPTING_PARAMS);
				}
				// Creating this here lets the duplex assignments below write into JobSettings
				// without a null check.
				if (job.JobSettings == null)
				{
					job.JobSettings = new MfpJobSettings();
				}

				// Read the raw body ourselves rather than letting model binding do
				// it.  Model binding maps every failure -- an empty body, a
				// malformed document, a type mismatch -- to one generic 400 with no
				// body, so this controller could not tell the device what went
				// wrong or whether the request was even being routed to it.
				RequestJsonResult<FaxParams> readResult = await this.ReadRequestJsonAsync<FaxParams>(request);
				if (!readResult.Success)
				{
					string errorCode = ToErrorCode(readResult.Status);
					string logMsg = "Failed to deserialize FaxParam json. JobId: " + jobId
						+ " Reason: " + readResult.FailureDetail + " " + readResult.DiagnosticSummary;
					AppLog.WriteLine(logMsg, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);

					// The failure entry records the content type, declared length, character count
					// and read/parse timings, and the raw body is logged separately under the same
					// error code, so the failing request can be examined beside its code.
					OsaLifecycleEntry entry = OsaJobLifecycleLog.Create("PARAMS", "REJECTED", job, sess, jobId);
					entry.Result = "REJECT";
					entry.ErrorCode = errorCode;
					entry.PhaseMs = timer.Elapsed.TotalMilliseconds;
					entry.Add("contentType", readResult.ContentType);
					entry.Add("declaredLength", readResult.DeclaredContentLength.HasValue ? readResult.DeclaredContentLength.Value.ToString() : "none");
					entry.Add("chars", readResult.CharacterCount.ToString());
					entry.Add("readMs", readResult.ReadMs);
					entry.Add("parseMs", readResult.ParseMs);
					entry.Detail = readResult.FailureDetail;
					OsaJobLifecycleLog.WriteFailure(entry, LogSeverity.Error);
					OsaJobLifecycleLog.WriteFailedRequestBody("PARAMS", job, sess, jobId, readResult.RawBody, errorCode);

					return BadRequest(errorCode);
				}
				FaxParams faxParams = readResult.Value;
				// A null list counts as empty, and null, empty or whitespace entries are dropped,
				// which is stricter than GET; if nothing remains, the request is rejected before
				// the job is changed.
				List<string> fileFaxNumbers = (faxParams.FaxNumbers ?? new List<string>())
					.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
				if (fileFaxNumbers.Count <= 0)
				{
					AppLog.WriteLine("Provided FaxParams Json was missing fax numbers -- JobId: " + jobId, MODNAME, LogSeverity.Error, LogVerbocity.Quiet);
					LogRejected(job, sess, jobId, ERR_MISSING_FAX_NUMBERS, "The posted parameters had no fax numbers.", timer);
					return BadRequest(ERR_MISSING_FAX_NUMBERS);
				}
				// An empty email or subject leaves the job's current value in place rather than
				// clearing it.
				if (!string.IsNullOrEmpty(faxParams.FeedbackEmail))
					job.FeedbackEmail = faxParams.FeedbackEmail;
				if (!string.IsNullOrEmpty(faxParams.Subject))
					job.Subject = faxParams.Subject;
				if (job.FaxNumbers != null)
				{
					job.FaxNumbers.AddRange(fileFaxNumbers.Where(number => !job.FaxNumbers.Contains(number)));
				}
				else
				{
					job.FaxNumbers = fileFaxNumbers;
				}
				// The dictionary is created even when no names are posted, so it is never null
				// after a successful POST.
				if (job.RecipientNames == null)
				{
					job.RecipientNames = new Dictionary<string, string>();
				}
				// Recipient names arrive as a second array that is expected to run
				// parallel to FaxNumbers, matching them by index.  Bounding the
				// loop by the number count means a short name array falls back to
				// an empty name rather than going out of range.
				if (faxParams.RecipientNames != null)
				{
					// Example: numbers "555-1234" and "555-9876" with names ["Front desk"] map
					// 5551234 to "Front desk" and 5559876 to "". Keys keep only the digits, a
					// number with no digits is skipped, and if two numbers strip to the same
					// digits, the later name wins.
					for (int i = 0; i < fileFaxNumbers.Count; i++)
					{
						string faxNumber = StringHelper.StripNonNumeric(fileFaxNumbers[i]);
						if (!string.IsNullOrEmpty(faxNumber))
						{
							string recipientName = (i < faxParams.RecipientNames.Count) ? (faxParams.RecipientNames[i] ?? "") : "";
							job.RecipientNames[faxNumber] = recipientName;
						}
					}
				}
				// Duplex settings are only applied once the device's capabilities are known.
				OsaDeviceCapabilities caps = sess.OsaDevice?.Capabilities;
				if (caps != null)
				{
					// Each posted duplex value is applied only when IsValidDifferentDuplex accepts
					// it for this device; otherwise the job keeps its current setting. Accepted
					// values are stored as display names.
					if (caps.IsValidDifferentDuplex(faxParams.DuplexMode))
						job.JobSettings.DuplexMode = faxParams.DuplexMode.ToDisplayName();
					if (caps.IsValidDifferentDuplex(faxParams.DuplexDirection))
						job.JobSettings.DuplexDirection = faxParams.DuplexDirection.ToDisplayName();
				}
				OsaLifecycleEntry acceptedEntry = OsaJobLifecycleLog.Create("PARAMS", "ACCEPTED", job, sess, jobId);
				acceptedEntry.Result = "OK";
				// This counts every number on the job after the merge, including numbers added by
				// earlier calls, not only the ones in this request.
				acceptedEntry.RecipientCount = job.FaxNumbers.Count;
				acceptedEntry.PhaseMs = timer.Elapsed.TotalMilliseconds;
				acceptedEntry.Add("chars", readResult.CharacterCount.ToString());
				acceptedEntry.Add("readMs", readResult.ReadMs);
				acceptedEntry.Add("parseMs", readResult.ParseMs);
				OsaJobLifecycleLog.Write(acceptedEntry, LogSeverity.Info, LogVerbocity.Verbose);
				return Ok();
			}
			catch (Exception e)
			{
				AppLog.WriteLine(e, MODNAME, "", LogSeverity.Error);
				// Anything thrown after the checks, including from the logging calls, becomes a
				// bare 500 with no validation code.
				return StatusCode(StatusCodes.Status500InternalServerError);
			}
			finally
			{
				Trace.WriteLine("FaxParam (Post): took " + timer.Elapsed.TotalMilliseconds.ToString("n1") + "ms. JobId: " + jobId);
			}
		}

		/// <summary>
		/// Maps a read status to the validation code the device client switches
		/// on.  Every value here must agree with OsaDriver.OsaDeviceHelper.
		/// </summary>
		public static string ToErrorCode(RequestJsonStatus status)
		{
			// Any status not named here maps to PARSE_FAILED, so only EmptyBody, ReadFailed and
			// NullResult get their own codes.
			switch (status)
			{
				case RequestJsonStatus.EmptyBody: return ERR_EMPTY_BODY;
				case RequestJsonStatus.ReadFailed: return ERR_BODY_READ_FAILED;
				case RequestJsonStatus.NullResult: return ERR_NULL_JSON;
				default: return ERR_PARSE_FAILED;
			}
		}

		/// <summary>
		/// Job, session and jobId may be null for rejections that happen before the lookup
		/// succeeds; a null timer leaves PhaseMs unset.
		/// </summary>
		private void LogRejected(OsaFaxJob job, OsaDeviceSession sess, string jobId, string errorCode, string detail, Stopwatch timer)
		{
			OsaLifecycleEntry entry = OsaJobLifecycleLog.Create("PARAMS", "REJECTED", job, sess, jobId);
			entry.Result = "REJECT";
			entry.ErrorCode = errorCode;
			entry.Detail = detail;
			if (timer != null) entry.PhaseMs = timer.Elapsed.TotalMilliseconds;
			OsaJobLifecycleLog.WriteFailure(entry, LogSeverity.Error);
		}
	}
}
