/*
 * Loads terms text from a stream: a stream shorter than six bytes gives null, otherwise the whole
 * content is read and the stream is closed.
 */
using System.IO;

namespace ZaltaVel.Setup
{
    public class TermsConditions
    {
        public string Data;

        public static TermsConditions FromStream(Stream stream)
        {
            if (stream.Length < 6)
                return null;
            
            using (var reader = new StreamReader(stream))
            {
                return new TermsConditions
                {
                    Data =  reader.ReadToEnd()
                    
                };
            }
        }
    }
}
