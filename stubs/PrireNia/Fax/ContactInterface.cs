// Stand-in for the PrireNia cloud fax service's contact interface: only its URL template is used.
namespace WF.SDK.Fax
{
    public static class ContactInterface
    {
        public static string RestUrlTemplate { get; set; }
    }
}
