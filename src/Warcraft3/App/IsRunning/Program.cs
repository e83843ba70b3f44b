/*
 * Checks whether every file name passed on the command line belongs to a running process,
 * returning exit code 1 if so and 0 otherwise. Main takes one snapshot of all processes, then asks
 * IsRunning about each argument in turn. IsRunning compares each process's main-module path
 * against the argument, both as given and in short 8.3 form. An argument with no directory part
 * matches on file name alone. Any exception in Main yields 0.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IsRunning
{
    class Program
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern uint GetShortPathName([MarshalAs(UnmanagedType.LPTStr)]string path, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder shortPath, uint shortPathLength);
        private const int MAX_PATH = 260;
        /// <summary>
        /// Filled once by Main before any IsRunning call. IsRunning reads it and never refreshes
        /// it.
        /// </summary>
        private static System.Diagnostics.Process[] mProcesses;

        private static bool IsRunning(string aFileName)
        {
            // If no specific path is provided, attempt to match only name
            var matchFileName = string.IsNullOrEmpty(Path.GetDirectoryName(aFileName));

            // Both sides are lowercased, so every comparison below ignores case.
            aFileName = aFileName.ToLower();
            StringBuilder shortNameB = new StringBuilder(MAX_PATH);
            uint result = GetShortPathName(aFileName, shortNameB, MAX_PATH);
            if (result != 0)
            {
                string shortName = shortNameB.ToString().ToLower();
            }
            foreach (var p in mProcesses)
            {
                // Processes whose main module cannot be read, for example because access is denied
                // or the process has exited, fall into the empty catch and are skipped.
                try
                {                    
                    var fileName = p.MainModule.FileName.ToLower();
                    if (fileName == aFileName)
                        return true;
                    if (matchFileName && Path.GetFileName(fileName) == aFileName)
                        return true;
                    // A second try against the process's short path lets an argument written in
                    // 8.3 form still match.
                    StringBuilder shortNameB2 = new StringBuilder(MAX_PATH);
                    result = GetShortPathName(fileName, shortNameB2, MAX_PATH);
                    if (result == 0)
                        continue;
                    fileName = shortNameB2.ToString().ToLower();
                    if (fileName == aFileName)
                        return true;
                    if (matchFileName && Path.GetFileName(fileName) == aFileName)
                        return true;
                }
                catch { }
            }

            return false;
        }

        static int Main(string[] args)
        {
            try
            {
                // If no arguments are provided, exit with code 0.
                if (args == null || args.Length == 0)
                {                    
                    return 0;
                }

                mProcesses = System.Diagnostics.Process.GetProcesses();
                if (mProcesses == null || mProcesses.Length == 0)
                {                    
                    return 0;
                }

                // All arguments must match. The first one not found ends the check with 0.
                foreach (var check in args)
                {
                    if (!IsRunning(check))
                    {
                        return 0;
                    }
                }

                return 1;
            }
            catch { return 0; }
        }
    }
}
