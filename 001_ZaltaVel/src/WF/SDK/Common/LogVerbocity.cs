/*
 * Orders verbosity levels from Silent (1) up to Everything (4).
 */
namespace WF.SDK.Common
{
    public enum LogVerbocity
    {
        Silent = 1,
        Quiet = 2,
        Verbose = 3,
        Everything = 4,
    }
}
