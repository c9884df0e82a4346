using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace FTM.Shared
{
    /// <summary>Tells the user of an error that the code could not handle.</summary>
    public static class ExceptionToUserMessageAdapter
    {
        /// <summary>The log the errors told to the user are written to.</summary>
        public static TraceSource DefaultLogService { get; } = new TraceSource("FTM.Errors", SourceLevels.Error);

        public static void Process(Exception exception)
        {
            MessageBox.Show(exception.Message, GlobalStrings.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>Writes the error to the log, then tells the user.</summary>
        public static void Process(this Exception exception, TraceSource log)
        {
            log.TraceData(TraceEventType.Error, 0, exception);
            Process(exception);
        }
    }
}
