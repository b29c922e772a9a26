using System;
using System.Diagnostics;
using System.IO;

namespace WpfOrderAgent.Tests
{
    /// <summary>A fresh temp folder holding Database/WorkOrder.mdb made by sqlite3 from the shipped
    /// WorkOrder.sql, read through the ODBC stand-in of the Access driver. Deleted on Dispose.</summary>
    sealed class TestDatabase : IDisposable
    {
        public string Dir { get; }
        public string MdbPath => Dir + "/Database/WorkOrder.mdb";
        public string LogPath => Dir + "/debug.log";

        public TestDatabase()
        {
            Dir = Path.Combine(Path.GetTempPath(), "wo-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir + "/Database");
            var start = new ProcessStartInfo("sqlite3", "\"" + MdbPath + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(start))
            {
                p.StandardInput.Write(File.ReadAllText(SchemaFile()));
                p.StandardInput.Close();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0 || err.Length > 0) throw new InvalidOperationException("sqlite3 failed: " + err);
            }
        }

        /// <summary>Database\WorkOrder.sql beside the test assembly (copied with the program), else
        /// src/Database/WorkOrder.sql in a folder above it.</summary>
        static string SchemaFile()
        {
            string beside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Database", "WorkOrder.sql");
            if (File.Exists(beside)) return beside;
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "src", "Database", "WorkOrder.sql");
                if (File.Exists(candidate)) return candidate;
            }
            throw new FileNotFoundException("WorkOrder.sql not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>What mdbConnect wrote to its debug log (it logs every failed statement there).</summary>
        public string Log => File.Exists(LogPath) ? File.ReadAllText(LogPath) : "";

        public void Dispose()
        {
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
