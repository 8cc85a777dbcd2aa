/*
 * Reads and writes one object as XML with XmlSerializer. LoadFromDisk never throws: a blank path,
 * a missing file, a null result or any exception while opening or parsing gives the caller's
 * defaultValue. SaveToDisk lets every I/O and serialization error reach the caller. Load can take
 * extra known types, but save builds its serializer from T alone.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace WF.SDK.Common
{
    public static class XmlSerializationHelper
    {
        /// <summary>
        /// Reads path with XmlSerializer. A missing, empty or unreadable file gives defaultValue.
        /// </summary>
        public static T LoadFromDisk<T>(string path, Type[] extraTypes, T defaultValue)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return defaultValue;

                var serializer = new XmlSerializer(typeof(T), extraTypes ?? Type.EmptyTypes);
                using (var reader = File.OpenRead(path))
                {
                    var obj = serializer.Deserialize(reader);
                    return obj == null ? defaultValue : (T)obj;
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>Writes obj with XmlSerializer, replacing the file.</summary>
        public static void SaveToDisk<T>(T obj, string path)
        {
            var serializer = new XmlSerializer(typeof(T));
            // Indented UTF-8 with no byte-order mark. FileMode.Create truncates an existing file,
            // and FileShare.Read lets readers open it during the write.
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
            using (var writer = XmlWriter.Create(stream, settings))
            {
                serializer.Serialize(writer, obj);
            }
        }
    }
}
