/*
 * Runs one app inside the phone shell as a dotnet child process and exchanges text with it over
 * redirected standard input and output. The constructor reads the first screen, and each Send
 * writes a command line and then blocks until the next screen ends. A screen ends at a line that
 * is exactly "==", at "== app closed", or at a line beginning with "app crashed". Every line read
 * is kept in Output, while Screen holds only the latest screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace PhoneApps.Tests
{
    /// <summary>One app run in the phone shell, as a child process: commands in, screens out.</summary>
    public sealed class PhoneShellRun : IDisposable
    {
        /// <summary>
        /// The child process, which is owned here and killed and disposed by Dispose.
        /// </summary>
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public string Screen { get; private set; }

        /// <summary>All that the shell has printed so far.</summary>
        public string Output { get { return output.ToString(); } }

        public PhoneShellRun(string app, IDictionary<string, string> environment, string launchUri = null)
        {
            // Runs PhoneShell.dll from the test output folder, passing the app name and, if given,
            // the launch link as arguments.
            ProcessStartInfo start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "PhoneShell.dll"));
            start.ArgumentList.Add(app);
            if (launchUri != null) start.ArgumentList.Add(launchUri);
            // Each given variable is set on top of the inherited environment, overriding any
            // existing value.
            foreach (KeyValuePair<string, string> variable in environment) start.Environment[variable.Key] = variable.Value;
            process = Process.Start(start);
            // Reading here makes Screen valid as soon as the constructor returns, before any
            // command is sent.
            Screen = ReadScreen();
        }

        /// <summary>Types a command and returns the screen printed after it.</summary>
        public string Send(string command)
        {
            process.StandardInput.WriteLine(command);
            // Flushing ensures the shell receives the command before ReadScreen blocks waiting for
            // its reply.
            process.StandardInput.Flush();
            return Screen = ReadScreen();
        }

        string ReadScreen()
        {
            StringBuilder screen = new StringBuilder();
            string line;
            // Reading also stops at end of output, so a shell that exits without an end marker
            // returns what it printed rather than hanging.
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                screen.AppendLine(line);
                output.AppendLine(line);
                // Lines such as "== page /View/MainPage.xaml" do not end a screen, because only
                // the exact end markers do.
                if (line == "==" || line == "== app closed" || line.StartsWith("app crashed")) break;
            }
            return screen.ToString();
        }

        public bool HasExited(int milliseconds) { return process.WaitForExit(milliseconds); }

        public int ExitCode { get { return process.ExitCode; } }

        public void Dispose()
        {
            // A shell still running, for example one left waiting for input, is killed so it does
            // not outlive the test.
            if (!process.HasExited) process.Kill();
            process.Dispose();
        }
    }
}
