/*
 * Bit test: true when every flag bit is set; a zero flag is always true.
 */
namespace WF.SDK.Common
{
    public static class FlagHelper
    {
        public static bool IsSet(int value, int flag) => (value & flag) == flag;
    }
}
