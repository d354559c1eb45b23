// Stand-in for Bytescout's screen capturing SDK (BytescoutScreenCapturingLib): ICapturer, Capturer
// and CaptureAreaType. Run starts Debian's ffmpeg grabbing the X display in DISPLAY (x11grab), the
// whole screen or the region asked for, scaled to OutputWidth x OutputHeight, without audio, into a
// temporary file; Stop ends ffmpeg cleanly and moves the recording to OutputFileName.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace BytescoutScreenCapturingLib
{
    public enum CaptureAreaType
    {
        catScreen,
        catRegion
    }

    public interface ICapturer
    {
        bool AudioEnabled { get; set; }
        CaptureAreaType CapturingType { get; set; }
        int CaptureRectLeft { get; set; }
        int CaptureRectTop { get; set; }
        int CaptureRectWidth { get; set; }
        int CaptureRectHeight { get; set; }
        int OutputWidth { get; set; }
        int OutputHeight { get; set; }
        string OutputFileName { get; set; }
        void Run();
        void Stop();
    }

    public class Capturer : ICapturer
    {
        private Process _ffmpeg;
        private string _tempFile;
        private readonly StringBuilder _log = new StringBuilder();

        public bool AudioEnabled { get; set; }
        public CaptureAreaType CapturingType { get; set; }
        public int CaptureRectLeft { get; set; }
        public int CaptureRectTop { get; set; }
        public int CaptureRectWidth { get; set; }
        public int CaptureRectHeight { get; set; }
        public int OutputWidth { get; set; }
        public int OutputHeight { get; set; }
        public string OutputFileName { get; set; }

        public void Run()
        {
            string display = Environment.GetEnvironmentVariable("DISPLAY");
            if (string.IsNullOrEmpty(display))
                throw new InvalidOperationException("No X display to capture: DISPLAY is not set.");
            if (AudioEnabled)
                throw new NotSupportedException("Audio capture is not available.");

            string input = "-i " + display;
            if (CapturingType == CaptureAreaType.catRegion)
                input = "-video_size " + CaptureRectWidth + "x" + CaptureRectHeight + " -i " + display + "+" + CaptureRectLeft + "," + CaptureRectTop;
            string scale = OutputWidth > 0 && OutputHeight > 0 ? " -vf scale=" + OutputWidth + ":" + OutputHeight : "";

            _tempFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".avi");
            var info = new ProcessStartInfo("ffmpeg", "-loglevel error -f x11grab " + input + scale + " -an -c:v mpeg4 -q:v 5 -y " + _tempFile)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardError = true,
            };
            _ffmpeg = new Process { StartInfo = info };
            _ffmpeg.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (_log) _log.AppendLine(e.Data); };
            _ffmpeg.Start();
            _ffmpeg.BeginErrorReadLine();
        }

        public void Stop()
        {
            if (_ffmpeg == null)
                throw new InvalidOperationException("The capturer is not running.");
            Process ffmpeg = _ffmpeg;
            _ffmpeg = null;
            if (!ffmpeg.HasExited)
            {
                // ffmpeg finishes the file and exits when it reads 'q'.
                ffmpeg.StandardInput.Write("q");
                ffmpeg.StandardInput.Close();
                if (!ffmpeg.WaitForExit(10000))
                    ffmpeg.Kill();
            }
            ffmpeg.WaitForExit();
            if (!File.Exists(_tempFile))
                throw new IOException("ffmpeg recorded nothing: " + _log);
            // The callers give Windows paths; Mono's MONO_IOMAP does not map File.Exists or File.Move.
            string output = OutputFileName.Replace('\\', Path.DirectorySeparatorChar);
            if (File.Exists(output))
                File.Delete(output);
            File.Move(_tempFile, output);
        }
    }
}
