// Stand-in for the PrireNia cloud fax service's management interfaces: only their URL templates are used.
namespace WF.SDK.Mgt
{
    public static class AccountingInterface
    {
        public static string RestUrlTemplate { get; set; }
    }

    public static class SecurityInterface
    {
        public static string RestUrlTemplate { get; set; }
    }

    public static class ReportInterface
    {
        public static string RestUrlTemplate { get; set; }
    }

    public static class WorkflowInterface
    {
        public static string RestUrlTemplate { get; set; }
    }

    /// <summary>
    /// Its template names the data folder that BulkLoader reads.
    /// </summary>
    public static class FaxManagementInterface
    {
        public static string RestUrlTemplate { get; set; }
    }
}
