// Stand-in for the PrireNia cloud fax client SDK's cover page merge: renders plain text.
using System;
using System.Text;
using WF.SDK.Models;

namespace WF.SDK.Fax
{
    public static class FaxCoverPageHelper
    {
        public const string MergedFileName = "CoverPage.txt";

        /// <summary>
        /// Replaces each {Field} in the page's Body with its value (an absent one with ""),
        /// leaves the merged text in the page, and returns it as a UTF-8 text file.
        /// </summary>
        public static FileDetail GetMergedCoverPage(FaxCoverPage page, CoverPageMergeData data)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            string body = page.Body ?? "";
            foreach (CoverPageMerges field in Enum.GetValues(typeof(CoverPageMerges)))
            {
                string value = null;
                data?.TryGetValue(field, out value);
                body = body.Replace("{" + field + "}", value ?? "");
            }

            page.Body = body;
            return new FileDetail() { Filename = MergedFileName, FileContents = new UTF8Encoding(false).GetBytes(body) };
        }
    }
}
