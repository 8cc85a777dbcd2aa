// Stand-in for the PrireNia cloud fax client SDK: files to send and cover pages.
using System;
using System.Collections.Generic;

namespace WF.SDK.Models
{
    public class FileDetail
    {
        public string Filename { get; set; }
        public byte[] FileContents { get; set; }
    }

    /// <summary>
    /// Body is plain text; each merge field appears in it as {Name}, e.g. {To} or {Date}.
    /// </summary>
    public class FaxCoverPage
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Body { get; set; }

        public FaxCoverPage Clone()
        {
            return new FaxCoverPage() { Id = Id, Name = Name, Body = Body };
        }
    }

    public enum CoverPageMerges
    {
        Date,
        RecipientFaxNumber,
        SenderFaxNumber,
        Subject,
        From,
        To,
    }

    public class CoverPageMergeData : Dictionary<CoverPageMerges, string>
    {
    }
}
