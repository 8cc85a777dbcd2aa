/*
 * Passes the full contact cache refresh and session cache pruning straight through to
 * ContactCache.
 */
using ZaltaVel.OSA.App.Cache;

namespace ZaltaVel.OSA.App.Cache.Updater;

public static class ContactCacheUpdater
{
    public static void RefreshCache()
    {
        ContactCache.UpdateCache();
    }

    public static void PruneSessionCache()
    {
        ContactCache.PruneSessionCache();
    }
}
