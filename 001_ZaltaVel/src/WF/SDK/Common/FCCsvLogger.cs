namespace WF.SDK.Common
{
    /// <summary>
    /// Writes FCLogMessage.ToDelimitedRowString rows, with the ToDelimitedColumnString header as
    /// the first line of a new file.
    /// </summary>
    public class FCCsvLogger : FCFileLogger
    {
        public new const string MODNAME = "FCCsvLogger";

        public FCCsvLogger(string folder, string fileName, string name) : base(folder, fileName, name) { }

        protected override string ToLine(FCLogMessage msg) => msg.ToDelimitedRowString();

        protected override string Header(FCLogMessage msg) => msg.ToDelimitedColumnString();
    }
}
