/*
 * Stand-in for the chat notice of the debug panel: the client's test runs post their failures to a
 * chat channel whose address the user keeps in a text file. No chat service is reached from this
 * build, so Send sends nothing: it writes the notice to the trace output, saying that it was not
 * sent, and returns.
 */
using System.Diagnostics;
using System.IO;

namespace Privizo.Common.Manager
{
    public static class SendSlackManager
    {
        /// <summary>The channel address last read from the user's file; null until one is read.</summary>
        private static string slackURL;

        /// <summary>Reads the channel address from the first line of the file.</summary>
        public static void SetSlackURLFromText(string filePath)
        {
            using (var reader = new StreamReader(filePath))
            {
                slackURL = reader.ReadLine()?.Trim();
            }
        }

        /// <summary>Does not send: writes the notice to the trace output as not sent.</summary>
        public static void Send(string userName, string message)
        {
            Trace.WriteLine($"[not sent to {slackURL ?? "no channel"}: no chat service in this build] {userName}: {message}");
        }
    }
}
