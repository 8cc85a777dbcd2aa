/*
 * Runs the API and contact cache refreshes on a timer and on demand, and prunes session caches
 * every hour. The static constructor starts both timers. Every refresh passes through
 * TryBeginRefresh, which, under _refreshSync, lets only one run go ahead and marks the status as
 * running. ExecuteRefresh then does the work and, under the same lock, clears the flag and records
 * the outcome that GetStatus reports.
 */
using System;
using ZaltaVel.OSA.App.Cache;
using WF.SDK.Api;
using WF.SDK.Common;

namespace ZaltaVel.OSA.App.Cache.Updater;

using System.Threading;

    /// <summary>
    /// Immutable snapshot of the current or last refresh; each state change replaces the whole
    /// instance.
    /// </summary>
    public sealed class CacheRefreshStatus
    {
        public bool IsRunning { get; }
        public bool HasCompleted { get; }
        public bool Succeeded { get; }
        public string Message { get; }
        public DateTime? StartedUtc { get; }
        public DateTime? CompletedUtc { get; }

        public CacheRefreshStatus(
            bool isRunning,
            bool hasCompleted,
            bool succeeded,
            string message,
            DateTime? startedUtc,
            DateTime? completedUtc)
        {
            this.IsRunning = isRunning;
            this.HasCompleted = hasCompleted;
            this.Succeeded = succeeded;
            this.Message = message;
            this.StartedUtc = startedUtc;
            this.CompletedUtc = completedUtc;
        }
    }

    public static class CacheUpdater
    {
        private static readonly string MODNAME = "CacheUpdater";
        private static readonly object _refreshSync = new object();
        /// <summary>
        /// Held in static fields so the timers stay referenced and are not collected.
        /// </summary>
        private static readonly Timer _cacheRefreshTimer;
        private static readonly Timer _cacheCleanupTimer;
        /// <summary>
        /// Guarded by _refreshSync; true from TryBeginRefresh until ExecuteRefresh finishes,
        /// whether the run succeeds or fails.
        /// </summary>
        private static bool _refreshInProgress;
        private static CacheRefreshStatus _status;

        static CacheUpdater()
        {
            // A due time of zero fires the first refresh at once; the period is read from config
            // only here, so later config changes do not alter it.
            _cacheRefreshTimer = new Timer(RefreshCaches, null, TimeSpan.Zero, GetCacheRefreshInterval());

            _cacheCleanupTimer = new Timer(CleanupCaches, null, TimeSpan.FromHours(1), TimeSpan.FromHours(1));
            _status = new CacheRefreshStatus(false, false, false, "No cache refresh has been requested.", null, null);
        }

        /// <summary>
        /// The empty body still has an effect: the first call runs the static constructor, which
        /// starts both timers.
        /// </summary>
        public static void StartUpdater()
        {
        }

        /// <summary>
        /// Runs on the caller's thread; if a refresh is already running it returns at once without
        /// waiting.
        /// </summary>
        public static void RefreshNow()
        {
            if (!TryBeginRefresh())
            {
                return;
            }

            ExecuteRefresh(null);
        }

        /// <summary>
        /// Returns false without queuing when a refresh is already running.
        /// </summary>
        public static bool TryStartRefresh()
        {
            if (!TryBeginRefresh())
            {
                return false;
            }

            ThreadPool.QueueUserWorkItem(ExecuteRefresh);
            return true;
        }

        public static CacheRefreshStatus GetStatus()
        {
            lock (_refreshSync)
            {
                return new CacheRefreshStatus(
                    _status.IsRunning,
                    _status.HasCompleted,
                    _status.Succeeded,
                    _status.Message,
                    _status.StartedUtc,
                    _status.CompletedUtc);
            }
        }

        private static bool TryBeginRefresh()
        {
            lock (_refreshSync)
            {
                // A second caller during an active run gets false and leaves the status untouched.
                if (_refreshInProgress)
                {
                    return false;
                }

                _refreshInProgress = true;
                _status = new CacheRefreshStatus(
                    true,
                    false,
                    false,
                    "Refreshing fax lines, users, and contacts.",
                    DateTime.UtcNow,
                    null);
                return true;
            }
        }

        /// <summary>
        /// The flag and status are updated after the try/catch, so they are reset even when a step
        /// throws.
        /// </summary>
        private static void ExecuteRefresh(object? state)
        {
            bool succeeded = false;
            string message;

            try
            {
                AppLog.WriteInfo("Cache refresh ticked. Updating API and Contact caches...", MODNAME, "", LogSeverity.Info, LogVerbocity.Verbose);
                var startTime = DateTime.UtcNow;

                // Turned into an exception so the contact refresh is skipped and the run is
                // recorded as failed.
                if (!AppApi.RefreshCache())
                {
                    throw new InvalidOperationException("The API cache refresh did not complete successfully.");
                }

                ContactCacheUpdater.RefreshCache();

                var diff = DateTime.UtcNow - startTime;
                AppLog.WriteInfo($"Cache refresh finished. It took {diff.TotalMinutes:n2} minutes", MODNAME, "", LogSeverity.Info, LogVerbocity.Verbose);
                succeeded = true;
                message = "Cache refresh completed successfully.";
            }
            catch (Exception ex)
            {
                AppLog.WriteError($"Cache refresh failed! Error: {ex}", MODNAME, "", LogSeverity.Error, LogVerbocity.Verbose);
                message = "Cache refresh failed. See the application logs for details.";
            }

            lock (_refreshSync)
            {
                // Keeps StartedUtc from the running status so the final snapshot spans the whole
                // run.
                _refreshInProgress = false;
                _status = new CacheRefreshStatus(
                    false,
                    true,
                    succeeded,
                    message,
                    _status.StartedUtc,
                    DateTime.UtcNow);
            }
        }

        private static void RefreshCaches(object? state)
        {
            RefreshNow();
        }

        private static TimeSpan GetCacheRefreshInterval()
        {
            // Falls back to 4 hours when there is no admin config or no configured value; a
            // configured 0, for example, is logged and raised to 1, giving a one-hour period.
            var cacheRefreshHours = AppConfig.AdminConfig?.CacheRefreshHours ?? 4;

            if (cacheRefreshHours < 1)
            {
                AppLog.WriteWarn(
                    $"CacheRefreshHours value ({cacheRefreshHours}) is less than 1. Using 1 hour.",
                    MODNAME,
                    "",
                    WF.SDK.Common.LogSeverity.Warning,
                    WF.SDK.Common.LogVerbocity.Quiet);

                cacheRefreshHours = 1;
            }

            return TimeSpan.FromHours(cacheRefreshHours);
        }

        private static void CleanupCaches(object? state)
        {
            // Exceptions are logged and swallowed so none escapes the timer callback.
            try
            {
                AppLog.WriteInfo("Cache cleanup ticked. Removing expired cache items...", MODNAME, "", LogSeverity.Info, LogVerbocity.Verbose);
                

                ContactCacheUpdater.PruneSessionCache();
                AppLog.WriteInfo("Cache cleanup finished.", MODNAME, "", WF.SDK.Common.LogSeverity.Info, WF.SDK.Common.LogVerbocity.Verbose);
            }
            catch (Exception ex)
            {
                AppLog.WriteError($"Cache cleanup failed! Error: {ex}", MODNAME, "", LogSeverity.Error, LogVerbocity.Verbose);
            }
        }

    }
