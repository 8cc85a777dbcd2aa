namespace ZaltaVel.OSA.App
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;

    /// <summary>
    /// Class to hold device Osa Application request information.
    /// </summary>
    public class OsaDevice
    {
        /// <summary>Serial number parsed from the device ID passed in from the OSA.</summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// ID passed in from the OSA.
        /// </summary>
        public string DeviceId { get; set; } = "";

        /// <summary>
        /// IP address of the Osa device.
        /// </summary>
        public string IpAddress { get; set; } = "";

        public string Alternative { get; set; } = "";

        public string PanelSize { get; set; } = "";

        public string OSAVersion { get; set; } = "";

        public OsaDevice(OsaRequestInfo req)
        {
            // Each copy is guarded on its own, so a getter that throws leaves that property at its
            // default while the rest are still copied.
            try { Alternative= req.Alternative; }catch { }
            try { OSAVersion = req.OSAVersion; } catch { }
            try { PanelSize = req.PanelSize; } catch { }
            try { DeviceId= req.DeviceId; } catch { }
            try { IpAddress = req.DeviceIp; } catch { }

            // strip the sn from the Device SN.
            this.SerialNumber = OsaDevice.ParseSerialNumberFromDeviceId(DeviceId);

            // match applicable resolution css file
            ResolutionCssFile = req.ResolutionCssFile();
        }

        /// <summary>
        /// Needs a first token that starts with "sn" and ends with "sharp" (case-insensitive),
        /// followed by a space, and is longer than nine characters. It drops the first two
        /// characters and the last seven. Example: "snAB12CD34sharp x" gives "AB12CD". Case is kept
        /// as given.
        /// </summary>
        public static string ParseSerialNumberFromDeviceId(string deviceId)
        {
            // ID passed in from the OSA, starting with "sn" and a first token ending in "sharp".
            if (string.IsNullOrEmpty(deviceId) || !deviceId.ToLower().StartsWith("sn"))
                return null;

            // A trailing space is enough to give two parts, since the empty second token counts.
            string[] parts = deviceId.Split(' ');
            if (parts.Length < 2)
                return null;
            if (!parts[0].ToLower().EndsWith("sharp"))
                return null;

            string part = parts[0];
            int suffixLength = "sharp".Length + "sn".Length;
            int prefixLength = "sn".Length;

            if (part.Length <= suffixLength + prefixLength)
                return null;

            return part.Substring(prefixLength, part.Length - (suffixLength + prefixLength));
        }


        /// <summary>
        /// Gets the configured MFP for this device by serial number, then device ID, then IP address.
        /// </summary>
        /// <returns>The device config if found, otherwise null.</returns>
        public MfpConfig MfpConfig
        {
            // Evaluated on every get against the current AdminConfig. Within each step the first
            // device in list order wins.
            get
            {
                // 1) Exact serial match.
                MfpConfig mfpConfig = null;
                if (!string.IsNullOrEmpty(SerialNumber))
                {
                    mfpConfig = AppConfig.AdminConfig.MfpDevices.FirstOrDefault(m =>
                        !string.IsNullOrEmpty(m.SerialNumber)
                        && m.SerialNumber == SerialNumber);
                    if (mfpConfig != null)
                        return mfpConfig;
                }

                // 2) Serial contained in device-id.
                if (!string.IsNullOrEmpty(DeviceId))
                {
                    // The length check stops serials of four characters or fewer from matching by
                    // chance inside the device ID. Contains is case-sensitive.
                    mfpConfig = AppConfig.AdminConfig.MfpDevices.FirstOrDefault(m =>
                        !string.IsNullOrEmpty(m.SerialNumber)
                        && m.SerialNumber.Length > 4
                        && DeviceId.Contains(m.SerialNumber));
                    if (mfpConfig != null)
                        return mfpConfig;
                }

                // 3) IP fallback.
                if (!string.IsNullOrEmpty(IpAddress))
                {
                    // A configured device with no IP address never matches here, because IpAddress
                    // is non-empty.
                    mfpConfig = AppConfig.AdminConfig.MfpDevices.FirstOrDefault(m =>
                        string.Equals(m.IpAddress, IpAddress, StringComparison.OrdinalIgnoreCase));
                    if (mfpConfig != null)
                        return mfpConfig;
                }
                return null;
            }
        }

        public string ResolutionCssFile { get; private set; } = "";

        public OsaDeviceCapabilities Capabilities { get; set; } = new OsaDeviceCapabilities();
    }
}
