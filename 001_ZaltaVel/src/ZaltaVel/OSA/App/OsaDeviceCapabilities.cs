/*
 * Reads scan duplex capabilities from a JSON object of job-settable elements, using only its
 * "SCAN" entry. UpdateFromJson deserializes the text into a dictionary, and ParseScanJson then
 * looks up "DuplexMode" and "DuplexDir" ignoring case. Each parser overwrites a default or
 * supported-values field only when the matching "default" or "list" key is present, so anything
 * absent keeps its earlier value. The two IsValidDifferentDuplex overloads then check a requested
 * mode or direction against these fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using WF.SDK.Common;

namespace ZaltaVel.OSA.App
{
    /// <summary>
    /// Specialized class to hold the OSA Specific capabilities.
    /// </summary>
    public class OsaDeviceCapabilities
    {
        /// <summary>
        /// Becomes true only when the DuplexMode "list" holds an entry that parses to Duplex.
        /// </summary>
        public bool SupportsDoubleSidedScanning = false;

        public DuplexMode DefaultDuplexMode;
        public DuplexDirection DefaultDuplexScanDirection = DuplexDirection.None;
        /// <summary>
        /// Stays empty until a DuplexDir "list" is parsed.
        /// </summary>
        public DuplexDirection[] SupportedDuplexScanDirection = Array.Empty<DuplexDirection>();

        public OsaDeviceCapabilities() { }

        public OsaDeviceCapabilities(string jsonJobSettableElements)
        {
            this.UpdateFromJson(jsonJobSettableElements);
        }

        /// <summary>
        /// Can be called again to layer updates; text that deserializes to null, or has no "SCAN"
        /// key, leaves every field unchanged.
        /// </summary>
        public void UpdateFromJson(string jsonJobSettableElements)
        {
            var dataDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonJobSettableElements);
            if (dataDict == null || !dataDict.ContainsKey("SCAN"))
                return;
            ParseScanJson(dataDict["SCAN"]);
        }

        /// <summary>
        /// True only for a non-None direction that differs from the default and appears in the
        /// supported list.
        /// </summary>
        public bool IsValidDifferentDuplex(DuplexDirection direction)
            =>  direction != DuplexDirection.None
                && direction != this.DefaultDuplexScanDirection
                && SupportedDuplexScanDirection.Contains(direction);

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the last clause reads (Duplex and supported)
        /// or not Duplex: a Duplex request needs SupportsDoubleSidedScanning, while other modes
        /// that are neither None nor the default pass without a list check.
        /// </summary>
        public bool IsValidDifferentDuplex(DuplexMode mode)
            => mode != DuplexMode.None
                && mode != this.DefaultDuplexMode
                && (mode == DuplexMode.Duplex && this.SupportsDoubleSidedScanning || mode != DuplexMode.Duplex);

        private void ParseScanJson(dynamic json)
        {
            JObject dict = json as JObject;
            ParseDuplexMode(dict.Property("DuplexMode", StringComparison.CurrentCultureIgnoreCase));
            ParseDuplexDirection(dict.Property("DuplexDir", StringComparison.CurrentCultureIgnoreCase));
        }

        private void ParseDuplexDirection(JProperty duplexDirectionProperties)
        {
            if (duplexDirectionProperties == null)
                return;

            var duplexDirectionObj = duplexDirectionProperties.Value;

            var duplexDirectionDefault = duplexDirectionObj["default"];
            if (duplexDirectionDefault != null)
                this.DefaultDuplexScanDirection = ParseDuplexDirection(duplexDirectionDefault.ToString());

            var duplexDirectionList = duplexDirectionObj["list"];
            if (duplexDirectionList != null)
            {
                var supportedDirectionText = duplexDirectionList.ToObject<string[]>();
                if (supportedDirectionText != null)
                    this.SupportedDuplexScanDirection = supportedDirectionText
                        .Select(x => ParseDuplexDirection(x))
                        .Where(x => x != DuplexDirection.None)
                        .ToArray();
            }
        }

        private void ParseDuplexMode(JProperty duplexModeProperties)
        {
            if (duplexModeProperties == null)
                return;

            var duplexModeObj = duplexModeProperties.Value;

            var duplexModeDefault = duplexModeObj["default"];
            if (duplexModeDefault != null)
                this.DefaultDuplexMode = ParseDuplexMode(duplexModeDefault.ToString());

            var duplexModeList = duplexModeObj["list"];
            if (duplexModeList != null)
            {
                var supportedModeText = duplexModeList.ToObject<string[]>();
                if (supportedModeText != null)
                {
                    // Recomputed from scratch whenever a list is present, so a later list without
                    // Duplex turns it back to false.
                    this.SupportsDoubleSidedScanning = supportedModeText
                        .Any(x => ParseDuplexMode(x) == DuplexMode.Duplex);
                }
            }
        }

        private static DuplexMode ParseDuplexMode(string mode) => DisplayWrapper<DuplexMode>.DisplayNameToEnumValue(mode, false);

        private static DuplexDirection ParseDuplexDirection(string direction) => DisplayWrapper<DuplexDirection>.DisplayNameToEnumValue(direction, false);
    }
}
