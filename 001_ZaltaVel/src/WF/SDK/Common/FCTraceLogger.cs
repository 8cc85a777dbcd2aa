/*
 * Logger that sends each message, in its one-line XML form, to System.Diagnostics.Trace, so output
 * reaches whatever trace listeners the process has; Init and Dispose have nothing to set up or
 * release.
 */
namespace WF.SDK.Common
{
    public class FCTraceLogger : FCBaseLogger
    {

        public const string MODNAME = "FCTraceLogger";

        public FCTraceLogger() { }


        //-------------
        //Init
        //-------------
        public override void Init()
        {
            //nothing required
        }

   
        //-------------
        //Write
        //-------------
        public override void WriteLine(FCLogMessage msg)
        {

            // Any failure while formatting or writing, including a null msg, is swallowed, so
            // logging never throws into the caller.
            try
            {

                //-----------------------
                //XMLString
                //-----------------------
                string line = msg.ToXMLString();

                //------------------------
                //Writer
                //------------------------
                System.Diagnostics.Trace.WriteLine(line);
             
            }
            catch
            {
                //don't raise errors here
            }

        }


        //-------------
        //Dispose
        //-------------
        public override void Dispose()
		{
			//nothing required
		}

	}
}
