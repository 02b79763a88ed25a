using System;
using System.Threading.Tasks;
using BridaNix.Security;

namespace BridaNix
{
    public static class Program
    {
        public static void Log(string message)
        {
            // Local time, with no zone shown.
            Console.WriteLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}");
        }

        /// <summary>
        /// Guards one session: args[0] is the student's session JWT (optional).
        /// Exit code 1 when a prohibited tool is running (session terminated), 0 otherwise.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            // With no argument, or a token that cannot be read, student is null. An alert is still
            // sent without the student.
            StudentInfo? student = ScreenRecorderDetector.ExtractStudentInfoFromJwt(args.Length > 0 ? args[0] : null);

            var result = ScreenRecorderDetector.ScanRunningProcesses();
            if (result.found)
            {
                Log($"Prohibited tool detected: {result.friendlyName} ({result.processName}, PID {result.pid}). Terminating session.");
                // The exit code is 1 whether or not the alert reaches the gateway, because the
                // send's result is not used.
                await ScreenRecorderDetector.SendDiscordAlertAsync(result.friendlyName, result.processName, result.pid, student);
                return 1;
            }

            Log("No prohibited tool found.");
            return 0;
        }
    }
}
