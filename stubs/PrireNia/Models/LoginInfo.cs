// Stand-in for the PrireNia cloud fax client SDK: account, login and ACL models.
using System;
using System.Collections.Generic;

namespace WF.SDK.Models
{
    public class AccountInfo
    {
        public Guid AccountId { get; set; }
    }

    /// <summary>
    /// Ordered so that a higher role passes every check of a lower one.
    /// </summary>
    public enum UserRoleLevel
    {
        User = 0,
        Admin = 1,
        SuperUser = 2,
    }

    /// <summary>
    /// What an ACL entry's EntityId names: the account or one product.
    /// </summary>
    public enum ACLType
    {
        Account = 0,
        Product = 1,
    }

    public class LoginACL
    {
        public ACLType ACLType { get; set; }
        public UserRoleLevel UserRoleLevel { get; set; }
        public Guid EntityId { get; set; }
    }

    public class LoginInfo
    {
        public Guid Id { get; set; }
        public string UserName { get; set; }
        public List<LoginACL> AclList { get; set; } = new List<LoginACL>();
    }
}
