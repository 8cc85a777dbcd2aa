/*
 * PropNameValue pairs a value with a display label, both set by its constructor.
 */
namespace ZaltaVel.OSA.App
{
    public class PropNameValue
    {
        public string value;
        public string displyName;
        public PropNameValue(string value, string displyName)
        {
            this.value = value;
            this.displyName = displyName;
        }
    }
}
