/*
 * Numbers the kinds of logger output, with Null as zero.
 */
using System;


namespace WF.SDK.Common
{
    public enum LogType
    {
        Null = 0,
        Trace = 1,
        Console = 2,
        Csv = 3,
        File = 4,
        DebugForm = 5,
    }
}
