/*
 * Pairs a value string with the name shown for it, as two public fields filled by the constructor.
 */
namespace ZaltaVel.OSA.App
{
    public class PropNameValue
    {
        public string value;
        public string displayName;
        public PropNameValue(string value, string displayName)
        {
            this.value = value;
            this.displayName = displayName;
        }
    }
}
