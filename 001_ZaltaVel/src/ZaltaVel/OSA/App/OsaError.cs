/*
 * Describes an error shown to the user, with a random alphanumeric ErrId and a ClearDtm set five
 * minutes after creation in local time.
 */
using System;
using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    public class OsaError
    {
        public string ErrId           { get; private set; } = "";
        public string PageHeader           { get; set; } = "";
        public string Status          { get; set; } = "";      
        public string Description     { get; set; } = "";
        public DateTime ClearDtm      { get; private set; } = DateTime.Now.AddMinutes(5);

        public OsaError()
        {
             ErrId = StringHelper.StripStringLeaveAtoZand0to9(Guid.NewGuid().ToString().ToLower());
        }
    }
}
