using System;

namespace CaoProvGoogleCloudStorage
{
    /// <summary>
    /// Specifies the trace levels.
    /// </summary>
    [Flags]
    public enum TraceLevelEx : short
    {
        FUNCTION_START_END = 0x10,

        PERFORMANCE = 0x8,

        TRACE = 0x4,

        WARNING = 0x2,

        ERROR = 0x1
    }
}
