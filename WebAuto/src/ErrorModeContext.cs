using System;
using System.Runtime.InteropServices;


namespace WebAuto
{
    public class ErrorModeContext : IDisposable
    {
        private readonly int _oldMode;

        /// <summary>
        /// Create a new context with the given error mode.
        /// </summary>
        /// <param name="mode"></param>
        public ErrorModeContext(ErrorModes mode)
        {
            // SetErrorMode returns the previous mode, which is kept so it can be restored.
            _oldMode = SetErrorMode((int)mode);
        }

        /// <summary>
        /// Restores the mode even when Dispose is never called.
        /// </summary>
        ~ErrorModeContext()
        {
            Dispose(false);
        }

        [DllImport("kernel32.dll", EntryPoint = "SetErrorMode")]
        private static extern int SetErrorMode(int newMode);

        // resets the error mode to the original one
        private void Dispose(bool disposing)
        {
            SetErrorMode(_oldMode);
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The mode is already restored, so the finalizer must not run.
            GC.SuppressFinalize(this);
        }
    }

}
