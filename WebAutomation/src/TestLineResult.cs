/*
 * Holds one executed script line's outcome: command, sub-command, parameter and message text, pass
 * flag, start and end times, line number and a framework-error flag.
 */
using System;

namespace WebAutomation
{
    public class TestLineResult
    {
        public string LineCommand = "";
        public string LineSubCommand = "";
        public string LineParameter = "";
        public string LineMessage = "";
        public string ResultsFolderLocation = "";
        public bool LinePassed { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int LineNumber { get; set; }
        public bool IsFrameworkError { get; set; }

       
    }
}
