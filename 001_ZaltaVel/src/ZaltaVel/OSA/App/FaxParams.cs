using System.Collections.Generic;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// The JSON the Main page posts to /FaxParam/{jobId}. RecipientNames runs parallel to
    /// FaxNumbers.
    /// </summary>
    public class FaxParams
    {
        public List<string> FaxNumbers { get; set; } = new List<string>();
        public List<string> RecipientNames { get; set; } = new List<string>();
        public string FeedbackEmail { get; set; } = "";
        public string Subject { get; set; } = "";
        public DuplexMode DuplexMode { get; set; } = DuplexMode.None;
        public DuplexDirection DuplexDirection { get; set; } = DuplexDirection.None;

        /// <summary>A new empty set each time.</summary>
        public static FaxParams Default => new FaxParams();
    }
}
