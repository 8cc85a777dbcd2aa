/*
 * Constants for scan jobs. PropName holds property names, some as PropNameValue pairs built from
 * two strings and some as plain string constants. PropValue holds the string values those
 * properties can take, in nested classes named after the matching PropName fields. There are no
 * methods and no shared state, only static fields and constants.
 */
using ZaltaVel.OSA.App.Cache;

namespace ZaltaVel.OSA.App
{
    public class OSAScan
    {
        /// <summary>
        /// Because PropName derives from CommonConst, any static members of CommonConst can also be
        /// reached through PropName, so both sets of names resolve under one prefix.
        /// </summary>
        public class PropName : ZaltaVel.OSA.App.CommonConst
        {
            // task.<NAME> properties in the OSA-SDK print proterty list -- task.<propname>
            public static PropNameValue DUPLEX_MODE = new PropNameValue("DuplexMode", "DUPLEX_MODE");
            public static PropNameValue DUPLEX_DIR = new PropNameValue("DuplexDir", "DUPLEX_DIR");
            public static PropNameValue ROTATION = new PropNameValue("Rotation", "ROTATION");
            public static PropNameValue ORIGINAL_SIZE = new PropNameValue("OriginalSize", "ORIGINAL_SIZE");
            public static PropNameValue SEND_SIZE = new PropNameValue("SendSize", "SEND_SIZE");
            public static PropNameValue RESOLUTION = new PropNameValue("Resolution", "RESOLUTION");
            public static PropNameValue FILE_FORMAT = new PropNameValue("FileFormat", "FILE_FORMAT");
            public static PropNameValue PDF_PASSWORD = new PropNameValue("PdfPassword", "PDF_PASSWORD");
            public static PropNameValue COMPRESSION = new PropNameValue("Compression", "COMPRESSION");
            public static PropNameValue COMPRESSION_RATIO = new PropNameValue("CompressionRatio", "COMPRESSION_RATIO");
            public static PropNameValue COLOR_MODE = new PropNameValue("ColorMode", "COLOR_MODE");
            public static PropNameValue EXPOSURE_LEVEL = new PropNameValue("ExposureLevel", "EXPOSURE_LEVEL");
            public static PropNameValue EXPOSURE_MODE = new PropNameValue("ExposureMode", "EXPOSURE_MODE");
            public static PropNameValue SPECIAL_MODE = new PropNameValue("SpecialMode", "SPECIAL_MODE");
            /// <summary>
            /// The first arguments of FTPSIZE_LIMIT, SMBSIZE_LIMIT, HTTPSIZE_LIMIT and
            /// EMAILSIZE_LIMIT are the same strings as the constants FTP_SIZE_LIMIT,
            /// SMB_SIZE_LIMIT, HTTP_SIZE_LIMIT and EMAIL_SIZE_LIMIT further down. A rename in one
            /// place has to be made in the other too.
            /// </summary>
            public static PropNameValue FTPSIZE_LIMIT = new PropNameValue("FtpSizeLimit", "FTPSIZE_LIMIT");
            public static PropNameValue SMBSIZE_LIMIT = new PropNameValue("SmbSizeLimit", "SMBSIZE_LIMIT");
            public static PropNameValue HTTPSIZE_LIMIT = new PropNameValue("HttpSizeLimit", "HTTPSIZE_LIMIT");
            /// <summary>
            /// The first arguments of the EMAIL_TO through EMAIL_BODY entries equal the EMAILTO
            /// through EMAILBODY constants below, so both forms name the same property strings.
            /// </summary>
            public static PropNameValue EMAIL_TO = new PropNameValue("EMailTo", "EMAIL_TO");
            public static PropNameValue EMAIL_CC = new PropNameValue("EMailCc", "EMAIL_CC");
            public static PropNameValue EMAIL_BCC = new PropNameValue("EMailBcc", "EMAIL_BCC");
            public static PropNameValue EMAIL_SUBJECT = new PropNameValue("EMailSubject", "EMAIL_SUBJECT");
            public static PropNameValue EMAIL_BODY = new PropNameValue("EMailBody", "EMAIL_BODY");
            public static PropNameValue EMAILSIZE_LIMIT = new PropNameValue("EMailSizeLimit", "EMAILSIZE_LIMIT");
            public static PropNameValue OCR_LANGUAGE = new PropNameValue("OCRLanguage", "OCR_LANGUAGE");
            public static PropNameValue OCR_OUTPUT_FONT = new PropNameValue("OCROutputFont", "OCR_OUTPUT_FONT");
            /// <summary>
            /// USE_OCR and CHK_USEOCR both take "UseOCR" as their first argument and differ only in
            /// the second. Only the second string tells them apart.
            /// </summary>
            public static PropNameValue USE_OCR = new PropNameValue("UseOCR", "USE_OCR");
            public static PropNameValue CHK_USEOCR = new PropNameValue("UseOCR", "CHK_USEOCR");
            public static PropNameValue CHK_CORRECTIMAGEROTATION = new PropNameValue("CorrectImageRotation", "CHK_CORRECTIMAGEROTATION");
            public static PropNameValue CHK_EXTRACTFILENAME = new PropNameValue("ExtractFileName", "CHK_EXTRACTFILENAME");

            /// <summary>
            /// These are compile-time constants, unlike the PropNameValue fields above, so they can
            /// be used as switch case labels.
            /// </summary>
            public const string TRANSRER_PROTOCOL = "TransferProtocol";
            public const string FILE_NAME = "FileName";
            public const string HTTP_URL = "HttpUrl";
            public const string HTTP_SIZE_LIMIT = "HttpSizeLimit";
            public const string SMB_USER_NAME = "SmbUsername";
            public const string SMB_PASSWORD = "SmbPassword";
            public const string SMB_DEST_PATH = "SmbDestPath";
            public const string SMB_SIZE_LIMIT = "SmbSizeLimit";
            public const string FTP_URL_TYPE = "FtpUrlType";
            public const string FTP_HOST = "FtpHost";
            public const string FTP_DEST_PATH = "FtpDestPath";
            public const string FTP_SIZE_LIMIT = "FtpSizeLimit";
            /// <summary>
            /// The protocol values are lowercase. Each SCAN_ constant is "scan-" followed by one of
            /// them, so "scan-" + TRANSRER_PROTOCOL_SMB equals SCAN_SMB.
            /// </summary>
            public const string TRANSRER_PROTOCOL_HTTP = "http";
            public const string TRANSRER_PROTOCOL_SMB = "smb";
            public const string TRANSRER_PROTOCOL_FTP = "ftp";
            public const string TRANSRER_PROTOCOL_EMAIL = "email";
            public const string SCAN_HTTP = "scan-http";
            public const string SCAN_SMB = "scan-smb";
            public const string SCAN_FTP = "scan-ftp";
            public const string SCAN_EMAIL = "scan-email";
            /// <summary>
            /// These uppercase names differ in case or spelling from PropValue.FILE_FORMAT ("TIF"
            /// vs "tiff", "JPG" vs "jpeg", "PDF" vs "pdf"), so a case-sensitive comparison between
            /// the two sets never matches.
            /// </summary>
            public const string TIF = "TIF";
            public const string PDF = "PDF";
            public const string JPG = "JPG";
            public const string XPS = "XPS";
            // 以下は配信オプションが OSAPROP_DEVICE_FILE_TRANSFERRED_URL で指定した特定の URL に関する SDK によって作られたプロパティです。
            public const string FILE_TRANSFERRED_URL = "filetransferredUrl";
            // 以下は OSAPrint.Scan_EmailOptions that is passed by IPrnSrv includes these email options that are specified by UI Dialog.
            public const string EMAILTO = "EMailTo";
            public const string EMAILCC = "EMailCc";
            public const string EMAILBCC = "EMailBcc";
            public const string EMAILSUBJECT = "EMailSubject";
            public const string EMAILBODY = "EMailBody";
            public const string EMAIL_SIZE_LIMIT = "EMailSizeLimit";
        }

        /// <summary>
        /// Each nested class is named after a PropName field and lists the lowercase strings
        /// accepted for it. For example, PropValue.DUPLEX_MODE.DUPLEX is a value for
        /// PropName.DUPLEX_MODE.
        /// </summary>
        public class PropValue
        {
            /// <summary>
            /// These are lowercase, while bool.ToString() yields "True" or "False". Comparing
            /// against a converted bool therefore needs a case-insensitive match or an explicit
            /// mapping.
            /// </summary>
            public const string TRUE = "true";
            public const string FALSE = "false";

            public class DUPLEX_MODE
            {
                public const string SIMPLEX = "simplex";
                public const string DUPLEX = "duplex";
            }

            /// <summary>
            /// ORIGINAL_SIZE and SEND_SIZE each define only "auto" here. Any other size string is
            /// not covered by these classes.
            /// </summary>
            public class ORIGINAL_SIZE
            {
                public const string AUTO = "auto";
            }

            public class SEND_SIZE
            {
                public const string AUTO = "auto";
            }

            /// <summary>
            /// The values combine modifiers on a base format: an "encrypt_" prefix, "compact_" or
            /// "priority_black_", a "pdfa" or "pdfa_1a" variant and an "_ultra_fine" suffix. So
            /// "encrypt_compact_pdf_ultra_fine" carries three of them.
            /// </summary>
            public class FILE_FORMAT
            {
                public const string PDF = "pdf";
                public const string PDFA = "pdfa";
                public const string ENCRYPT_PDF = "encrypt_pdf";
                public const string TIFF = "tiff";
                public const string JPEG = "jpeg";
                public const string XPS = "xps";
                public const string COMPACT_PDF = "compact_pdf";
                public const string COMPACT_PDF_ULTRA_FINE = "compact_pdf_ultra_fine";
                public const string COMPACT_PDFA = "compact_pdfa";
                public const string COMPACT_PDFA_ULTRA_FINE = "compact_pdfa_ultra_fine";
                public const string ENCRYPT_COMPACT_PDF = "encrypt_compact_pdf";
                public const string ENCRYPT_COMPACT_PDF_ULTRA_FINE = "encrypt_compact_pdf_ultra_fine";
                public const string PRIORITY_BLACK_PDF = "priority_black_pdf";
                public const string PRIORITY_BLACK_PDFA = "priority_black_pdfa";
                public const string ENCRYPT_PRIORITY_BLACK_PDF = "encrypt_priority_black_pdf";
                public const string PDFA_1A = "pdfa_1a";
                public const string TXT = "txt";
                public const string RTF = "rtf";
                public const string DOCX = "docx";
                public const string PPTX = "pptx";
                public const string XLSX = "xlsx";
                public const string COMPACT_PDFA_1A = "compact_pdfa_1a";
                public const string COMPACT_PDFA_1A_ULTRA_FINE = "compact_pdfa_1a_ultra_fine";
                public const string PRIORITY_BLACK_PDFA_1A = "priority_black_pdfa_1a";
            }

            /// <summary>
            /// Codes are lowercase, with an underscore before any region. Both a plain "en" and a
            /// regional "en_us" exist, so the two are distinct values.
            /// </summary>
            public class OCR_LANGUAGE
            {
                public const string JA = "ja";
                public const string EN_US = "en_us";
                public const string EN = "en";
                public const string DE = "de";
                public const string FR = "fr";
                public const string ES = "es";
                public const string IT = "it";
                public const string NL = "nl";
                public const string CA_ES = "ca_es";
                public const string SV = "sv";
                public const string NO = "no";
                public const string FI = "fi";
                public const string DA = "da";
                public const string CS = "cs";
                public const string PL = "pl";
                public const string HU = "hu";
                public const string EL = "el";
                public const string RU = "ru";
                public const string PT = "pt";
                public const string TR = "tr";
                public const string SK = "sk";
                public const string ZH_CN = "zh_cn";
                public const string ZH_TW = "zh_tw";
                public const string KO = "ko";
            }

            /// <summary>
            /// Font names are lowercase with underscores in place of spaces, as in
            /// "times_new_roman".
            /// </summary>
            public class OCR_OUTPUT_FONT
            {
                public const string MS_GOTHIC = "ms_gothic";
                public const string MS_MINCHO = "ms_mincho";
                public const string MS_PGOTHIC = "ms_pgothic";
                public const string MS_PMINCHO = "ms_pmincho";
                public const string SIMSUN = "simsun";
                public const string SIMHEI = "simhei";
                public const string MINGLIU = "mingliu";
                public const string PMINGLIU = "pmingliu";
                public const string DOTUM = "dotum";
                public const string BATANG = "batang";
                public const string MALGUN_GOTHIC = "malgun_gothic";
                public const string ARIAL = "arial";
                public const string TIMES_NEW_ROMAN = "times_new_roman";
            }

            /// <summary>
            /// COMPRESSION.JPEG holds the same string "jpeg" as FILE_FORMAT.JPEG, so a bare "jpeg"
            /// is only meaningful together with the property it belongs to.
            /// </summary>
            public class COMPRESSION
            {
                public const string NONE = "none";
                public const string MH = "mh";
                public const string MR = "mr";
                public const string MMR = "mmr";
                public const string JPEG = "jpeg";
            }

            public class COMPRESSION_RATIO
            {
                public const string LOW = "low";
                public const string MIDDLE = "middle";
                public const string HIGH = "high";
                public const string PRIORITY_BLACK = "priority_black";
            }

            public class COLOR_MODE
            {
                public const string AUTO = "auto";
                public const string MONOCHROME = "monochrome";
                public const string GRAYSCALE = "grayscale";
                /// <summary>
                /// FULL_COLOR is "fullcolor" with no underscore, while COLOR_GRAYSCALE keeps one,
                /// so the value cannot be built from the constant name.
                /// </summary>
                public const string FULL_COLOR = "fullcolor";
                public const string COLOR_GRAYSCALE = "color_grayscale";
            }

            public class SPECIAL_MODE
            {
                public const string NONE = "none";
                public const string JOB_BUILD = "job_build";
                public const string JOB_BUILD_MIXED_SOURCE = "job_build_mixed_source";
                public const string BLANK_PAGE_SKIP = "blank_page_skip";
                /// <summary>
                /// The value "blank_and_back_shadow_skip" does not follow the constant name, so use
                /// the constant rather than spelling the string out.
                /// </summary>
                public const string BLANK_PAGE_SKIP_SHADOW_SKIP = "blank_and_back_shadow_skip";
            }

            /// <summary>
            /// Unlike the other classes, these are camelCase key names, minValue and maxValue,
            /// rather than selectable values.
            /// </summary>
            public class EXPOSURE_LEVEL
            {
                public const string MIN_VALUE = "minValue";
                public const string MAX_VALUE = "maxValue";
            }
        }
    }
}
