/*
 * Runs the program's entry point inside a new temporary directory, logs one more line after it
 * returns, then checks that the log files hold every expected line in order, and that a separate
 * run exits within ten seconds.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace CCRing_Demo
{
    public class DataLoggerTests
    {
        [Fact]
        public void ProgramLogsInOrderAndEndsAndLogAfterStopStartsAgain()
        {
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            // Main receives one argument, a null args array.
            typeof(DataLogger).Assembly.EntryPoint.Invoke(null, new object[1]);
            DataLogger.Log("After stop");
            DataLogger.StopLogger();

            var expected = Enumerable.Range(0, 100).Select(i => "Counting : " + i).Prepend("Application Starts").Append("Application Ends").Append("After stop");
            var logged = Directory.GetFiles(".", "DMT_Message_Log_*.log").OrderBy(f => f).SelectMany(File.ReadLines);
            // Strips a leading prefix such as "[12:00:01 Info] " so that only the message text is
            // compared.
            Assert.Equal(expected, logged.Select(line => Regex.Replace(line, @"^\[[\d:]{8} \w*] ", "")));
            Assert.True(Process.Start("dotnet", typeof(DataLogger).Assembly.Location).WaitForExit(10000));
        }
    }
}
