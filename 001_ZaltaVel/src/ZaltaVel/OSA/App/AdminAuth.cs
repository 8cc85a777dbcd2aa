using System;

namespace ZaltaVel.OSA.App
{
    // shared auth constants for the admin web server
    public static class AdminAuth
    {
        // random per-launch instance id.
        // regenerates every time the process restarts.
        public static string InstanceId { get; } = Guid.NewGuid().ToString("N");

        /// <summary>
        /// Claim type under which InstanceId is carried.
        /// </summary>
        public const string InstanceClaimType = "osa.admin.instance";
    }
}
