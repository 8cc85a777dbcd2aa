// Stand-in for the PrireNia cloud fax client SDK: a product (fax line) of the account.
using System;

namespace WF.SDK.Models
{
    public class Product
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string InboundNumber { get; set; }
        public string OutboundCSID { get; set; }
        public string OutboundANI { get; set; }
        public string FaxHeader { get; set; }

        /// <summary>
        /// Guid.Empty means the product sends no cover page.
        /// </summary>
        public Guid DefaultCoverPageId { get; set; }
    }
}
