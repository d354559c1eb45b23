using System;

namespace WebAuto
{
    /// <summary>
    /// The process error modes ErrorModeContext hands to SetErrorMode, with their Windows values.
    /// </summary>
    [Flags]
    public enum ErrorModes
    {
        FailCriticalErrors = 0x0001,
        NoGpFaultErrorBox = 0x0002
    }
}
