/*
 * Starts a Python module server as a child process on a fixed local port and waits until that port
 * accepts TCP connections. Tests then use the folder the server serves or fills. Disposing kills
 * the process and deletes that folder. Ftp and Smtp fill the port and folder into their argument
 * templates.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace WpfOrderAgent.Tests
{
    /// <summary>
    /// A server from Debian's python packages (pyftpdlib, aiosmtpd) on 127.0.0.1, serving or
    /// filling a fresh folder, stopped when disposed.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "wot-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public LocalServer(int port, string module, string arguments)
        {
            Directory.CreateDirectory(Folder);
            // arguments is a format string: {0} becomes the port and {1} the folder, as the Ftp
            // and Smtp templates use them.
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m " + module + " " + string.Format(arguments, port, Folder))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // The empty handlers drain the redirected output, so a full pipe buffer cannot stall
            // the server process.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Up to 100 connection attempts 100 ms apart, about ten seconds, returning as soon as
            // one connects.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // Startup failed and the caller gets no instance to dispose, so the process is stopped
            // and the folder removed here before throwing.
            Dispose();
            throw new InvalidOperationException(module + " did not start on port " + port);
        }

        public static LocalServer Ftp() => new LocalServer(2121, "pyftpdlib", "-i 127.0.0.1 -p {0} -d {1}");

        public static LocalServer Smtp() => new LocalServer(2525, "aiosmtpd", "-n -l 127.0.0.1:{0} -c aiosmtpd.handlers.Mailbox {1}");

        public void Dispose()
        {
            // The process is killed only if still running, and the wait for its exit is capped at
            // five seconds before the folder is deleted.
            if (!process.HasExited) process.Kill();
            process.WaitForExit(5000);
            Directory.Delete(Folder, true);
        }
    }
}
