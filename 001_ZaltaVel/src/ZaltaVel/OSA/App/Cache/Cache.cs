/*
 * Serves paged, filterable contact lookups from two in-memory dictionaries. UpdateCache pulls the
 * full contact list from the fax API, groups it by owner and visibility into the primary cache,
 * and replaces the search cache with an empty one. GetContacts joins the primary-cache groups
 * picked by the visibility flags and filters them by search text. It then stores the whole match
 * list in the search cache, under a key that includes the session and the current UTC hour, and
 * returns one page of it. EndSession and PruneSessionCache remove search entries by session or by
 * age.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WF.SDK.Common;
using WF.SDK.Fax;
using WF.SDK.Models;

namespace ZaltaVel.OSA.App.Cache
{
    /// <summary>
    /// UpdateCache replaces both dictionaries whole instead of editing them, so a caller holding an
    /// old reference keeps a consistent but stale view.
    /// </summary>
    public static class ContactCache
    {
        /// <summary>
        /// Keyed by owner id plus visibility; each value holds that owner's contacts of that
        /// visibility, ordered by fax number.
        /// </summary>
        private static ConcurrentDictionary<VisibilityCacheKey, List<Contact>> _primaryCache = new ConcurrentDictionary<VisibilityCacheKey, List<Contact>>();
        /// <summary>
        /// Holds the full unpaged match list of a search, so later pages of the same search in the
        /// same hour skip joining and filtering.
        /// </summary>
        private static ConcurrentDictionary<SearchCacheKey, List<Contact>> _searchCache = new ConcurrentDictionary<SearchCacheKey, List<Contact>>();

        public static ContactSearchResult GetContacts(ContactSearchOptions options)
        {
            if (AppApi.Account == null)
                throw new Exception("No configuration loaded.  ");

            // Taken once, so a result built from the old contacts goes into the search cache that
            // UpdateCache drops, never into the fresh one.
            var searchCache = _searchCache;
            // SearchCacheKey is a struct with default equality, so every field counts, ExpiresUTC
            // included; the same search run at 10:59 and at 11:00 UTC builds different keys, and
            // the second misses.
            var searchKey = new SearchCacheKey(options.SessionId, options.UserId, options.ProductId, options.SearchText, options.VisibilityOptions);
            if (searchCache.TryGetValue(searchKey, out var cachedResults))
            {
                // Paging runs on the cached full list, so the total stays the size of the whole
                // match; 250 cached matches with skip 200 and limit 100 give 50 contacts and a
                // total of 250.
                var pagedResults = cachedResults.Skip(options.SkipFirstCount).Take(options.ResultCountLimit).ToList();
                return new ContactSearchResult(cachedResults.Count, pagedResults);
            }

            var result = new List<Contact>();

            // Each flag maps to one primary-cache group: Account reads public contacts under the
            // account id, Product reads product contacts under the product id, and User reads
            // private contacts under the user id. An unset flag or a missing group adds nothing.
            result.AddRange(GetContactsFromPrimaryCache(options.VisibilityOptions, ContactVisibilityOptions.Account, ContactVisibility.Public, AppApi.Account.AccountId));
            result.AddRange(GetContactsFromPrimaryCache(options.VisibilityOptions, ContactVisibilityOptions.Product, ContactVisibility.Product, options.ProductId));
            result.AddRange(GetContactsFromPrimaryCache(options.VisibilityOptions, ContactVisibilityOptions.User, ContactVisibility.Private, options.UserId));


            // With null or empty search text, the unfiltered joined list is cached and returned.
            if (!String.IsNullOrEmpty(options.SearchText))
            {
                var criteria = new List<Contact>();
                var searchTextLower = options.SearchText.ToLower();
                // Only the digits of the search text are matched against only the digits of fax
                // numbers, so formatting may differ; with no digits the fax check is skipped. For
                // "Lee 42", name and company are checked for "lee 42" and fax numbers for "42".
                var numericText = StringHelper.StripNonNumeric(searchTextLower);
                var checkNumber = !string.IsNullOrEmpty(numericText);

                // A contact passes if any one of full name, fax digits or company name matches;
                // null contacts are dropped only here, not on the unfiltered path.
                criteria.AddRange(result.Where(i => i != null && 
                    ((i.ToFullName()?.ToLower().Contains(searchTextLower) == true) ||
                    (checkNumber && !string.IsNullOrEmpty(i.FaxNumber) && StringHelper.StripNonNumeric(i.FaxNumber).Contains(numericText)) ||
                    (!string.IsNullOrEmpty(i.CompanyName) && i.CompanyName.ToLower().Contains(searchTextLower))
                )));
                result = criteria;
            }

            // Rebuilt so ExpiresUTC is the hour in which the result is stored; if filtering
            // crossed an hour boundary, this key differs from the one looked up above.
            searchKey = new SearchCacheKey(options.SessionId, options.UserId, options.ProductId, options.SearchText, options.VisibilityOptions);
            if (searchCache.ContainsKey(searchKey))
                AppLog.WriteWarn("A search key already exist.", nameof(ContactCache), string.Empty, LogSeverity.Warning, LogVerbocity.Quiet);
            // The indexer overwrites any result that a concurrent call for the same key stored in
            // the meantime; the warning above only records that this happened.
            searchCache[searchKey] = result;

            var paged = result.Skip(options.SkipFirstCount).Take(options.ResultCountLimit).ToList();
            return new ContactSearchResult(result.Count, paged);

        }

        /// <summary>
        /// Returns the cached list instance itself, so callers must copy it, as AddRange does,
        /// rather than change it.
        /// </summary>
        static List<Contact> GetContactsFromPrimaryCache(ContactVisibilityOptions options, ContactVisibilityOptions expectedOption, ContactVisibility expectedVisibility, Guid ownerId)
        {
            if (FlagHelper.IsSet((int)options, (int)expectedOption))
            {
                var pcacheKey = new VisibilityCacheKey(ownerId, expectedVisibility);
                if (_primaryCache.ContainsKey(pcacheKey))
                    return _primaryCache[pcacheKey];
            }
            return new List<Contact>();
        }


        /// <summary>
        /// Each list is copied with ToList, so callers can change the snapshot without touching the
        /// live cache.
        /// </summary>
        internal static Dictionary<VisibilityCacheKey, List<Contact>> GetPrimaryCacheSnapshot()
        {
            return _primaryCache.ToDictionary(i => i.Key, i => i.Value.ToList());
        }

        /// <summary>
        /// Blocks the calling thread: it spins until AppApi reports that init is done, then makes a
        /// synchronous API call. On API failure it throws and leaves both caches unchanged.
        /// </summary>
        public static void UpdateCache()
        {
            AppApi.InitThreaded(false);
            SpinWait.SpinUntil(() => AppApi.InitDone);
            var result = FaxInterface.GetContactList(AppConfig.User, AppConfig.Pass);
            if (!result.Success)
                throw new Exception("Error getting Contacts from the WF Api: " + result.ErrorString);

            var table = result.Result;
            // Contacts without an owner id are dropped because they have no key. Sorting before
            // grouping keeps each group's list in fax-number order, since GroupBy keeps source
            // order.
            Dictionary<VisibilityCacheKey, List<Contact>> dict = table.Where(i => i.OwnerId.HasValue)
                  .OrderBy(i => i.FaxNumber)
                  .GroupBy(i => new VisibilityCacheKey(i.OwnerId.Value, i.Type))
                  .ToDictionary(i => i.Key, i => i.ToList());

            
            var newCache = new ConcurrentDictionary<VisibilityCacheKey, List<Contact>>(dict);
            Interlocked.Exchange(ref _primaryCache, newCache);
            // The two swaps are separate steps, so a GetContacts call that runs between them can
            // still read an old search entry.
            Interlocked.Exchange(ref _searchCache, new ConcurrentDictionary<SearchCacheKey, List<Contact>>());
        }

        /// <summary>
        /// Entries last until the first prune in a later UTC hour. A key made at 10:45 has
        /// ExpiresUTC 10:00; a prune at 10:59 truncates now to 10:00 and keeps it, while a prune at
        /// 11:05 truncates to 11:00 and removes it.
        /// </summary>
        internal static void PruneSessionCache()
        {
            var now = DateTime.UtcNow;
            now = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            var list = _searchCache.Keys.Where(i => i.ExpiresUTC < now);
            foreach (var item in list)
            {
                _searchCache.Remove(item, out List<Contact> removeResult);
            }
        }

        public static void EndSession(string SessionId)
        {
            // ToList fixes the set of keys before removals start.
            var list = _searchCache.Keys.Where(i => i.SessionId == SessionId).ToList();
            foreach (var item in list)
            {
                _searchCache.Remove(item, out List<Contact> removeResult);
            }
        }
    }


    /// <summary>
    /// Equality comes from the two fields, so keys built from the same owner and visibility find
    /// the same group.
    /// </summary>
    public struct VisibilityCacheKey
    {
        public readonly Guid OwnerId;
        public readonly ContactVisibility ContactVisibility;

        public VisibilityCacheKey(Guid ownerId, ContactVisibility contactVisibility)
        {
            OwnerId = ownerId;
            ContactVisibility = contactVisibility;
        }

        public override string ToString()
        {
            return string.Format("{0} -- {1}", OwnerId, ContactVisibility.ToDisplayName());
        }
    }

    public struct SearchCacheKey
    {
        public readonly string SessionId;
        public readonly Guid UserId;
        public readonly Guid ProductId;
        public readonly ContactVisibilityOptions Options;
        public readonly string SearchText;
        /// <summary>
        /// Start of the UTC hour in which the key was built; it takes part in key equality and
        /// drives PruneSessionCache.
        /// </summary>
        public readonly DateTime ExpiresUTC;

        /// <summary>
        /// The params flags are ORed together, so one combined value or several single ones give
        /// the same Options.
        /// </summary>
        public SearchCacheKey(string sessionId, Guid userId, Guid productId, string searchText, params ContactVisibilityOptions[] options)
        {
            SessionId = sessionId;
            UserId = userId;
            ProductId = productId;
            SearchText = searchText;
            Options = ContactVisibilityOptions.None;
            foreach (var item in options)
            {
                Options |= item;
            }

            var now = DateTime.UtcNow;
            ExpiresUTC = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
        }
    }
    public struct ContactSearchOptions
    {
        public const int MAX_RESULT_COUNT_LIMIT = 100;

        internal readonly string SessionId;
        internal readonly ContactVisibilityOptions VisibilityOptions;
        internal readonly Guid UserId;
        internal readonly Guid ProductId;
        internal readonly string SearchText;
        internal readonly int SkipFirstCount;
        internal readonly int ResultCountLimit;

        public ContactSearchOptions(string sessionId, Guid userId, Guid productId, string searchText, int skipFirstCount, int resultCountLimit, params ContactVisibilityOptions[] options)
        {
            SessionId = sessionId;
            UserId = userId;
            ProductId = productId;
            SearchText = searchText;
            SkipFirstCount = skipFirstCount;
            // Only values above 100 are clamped: 500 becomes 100, and 40 stays 40.
            ResultCountLimit = resultCountLimit > MAX_RESULT_COUNT_LIMIT ? MAX_RESULT_COUNT_LIMIT : resultCountLimit;
            VisibilityOptions = ContactVisibilityOptions.None;

            // Flags combine, so setting Account and User reads two primary-cache groups;
            // duplicates change nothing.
            foreach (var item in options.Distinct())
            {
                VisibilityOptions |= item;
            }
        }
    }


    /// <summary>
    /// TotalContactsFound counts every match before paging, while Result holds only the requested
    /// page.
    /// </summary>
    public class ContactSearchResult
    {
        public List<Contact> Result;
        public int TotalContactsFound;

        public ContactSearchResult(int totalContactsFound, List<Contact> result)
        {
            TotalContactsFound = totalContactsFound;
            Result = result;
        }
    }
}
