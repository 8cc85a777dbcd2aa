// Stand-in for the PrireNia cloud fax client SDK: address book contacts.
using System;

namespace WF.SDK.Models
{
    /// <summary>
    /// Who owns a contact: Public the account, Product a product, Private a login.
    /// </summary>
    public enum ContactVisibility
    {
        Public = 0,
        Product = 1,
        Private = 2,
    }

    public class Contact
    {
        public Guid Id { get; set; }
        public Guid? OwnerId { get; set; }
        public ContactVisibility Type { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string FaxNumber { get; set; }

        public string ToFullName()
        {
            return ((FirstName ?? "").Trim() + " " + (LastName ?? "").Trim()).Trim();
        }
    }
}
