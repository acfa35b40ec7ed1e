/*
 * Routes the provider's error and information messages to System.Diagnostics.Trace, so they reach
 * whatever trace listeners the host has configured.
 */
using System.Diagnostics;

namespace CaoProvGoogleCloudStorage
{
    /// <summary>
    /// Writes the provider's trace through System.Diagnostics.Trace.
    /// </summary>
    public static class TraceEx
    {
        public static void TraceError(string message)
        {
            Trace.TraceError(message);
        }

        public static void TraceInformation(string format, params object[] args)
        {
            Trace.TraceInformation(format, args);
        }
    }
}
