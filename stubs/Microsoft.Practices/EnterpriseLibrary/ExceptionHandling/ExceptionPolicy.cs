// Stand-in for the Enterprise Library exception handling block (not served by any registry): a named policy handles an exception by logging it as a warning.
using System;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        // Logs the exception under the policy's name; returns whether the caller should rethrow (never: it is handled).
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            if (exceptionToHandle == null) throw new ArgumentNullException(nameof(exceptionToHandle));
            Trace.TraceWarning($"{policyName}: {exceptionToHandle}");
            return false;
        }
    }
}
