using System;
using System.Xml.Serialization;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// The settings of one MFP, found by serial number (AdminConfig.MfpDevices). Written to
    /// AdminConfig.xml by XmlSerializer and to the admin pages by Newtonsoft.
    /// </summary>
    [Serializable]
    public class MfpConfig
    {
        /// <summary>Whether this MFP shows a contact list: Default follows the admin default.</summary>
        public enum ShowContactState
        {
            Default = 0,
            Show = 1,
            Hide = 2,
        }

        public string Name { get; set; } = "";
        public string Location { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public string IpAddress { get; set; } = "";

        public Guid DefaultProductId { get; set; } = Guid.Empty;
        public Guid DefaultUserId { get; set; } = Guid.Empty;

        public string DefaultSubject { get; set; } = "";
        public string DefaultCoverPageFrom { get; set; } = "";
        public string EmailFeedback { get; set; } = "";
        public string Reference { get; set; } = "";

        public ShowContactState _showAccountContacts = ShowContactState.Default;
        public ShowContactState _showProductContacts = ShowContactState.Default;
        public ShowContactState _showUserContacts = ShowContactState.Default;

        /// <summary>null: use the admin default.</summary>
        [XmlIgnore] public bool? ShowAccountContacts => ToShow(_showAccountContacts);
        [XmlIgnore] public bool? ShowProductContacts => ToShow(_showProductContacts);
        [XmlIgnore] public bool? ShowUserContacts => ToShow(_showUserContacts);

        private static bool? ToShow(ShowContactState state)
        {
            switch (state)
            {
                case ShowContactState.Show: return true;
                case ShowContactState.Hide: return false;
                default: return null;
            }
        }
    }
}
