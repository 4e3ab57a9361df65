/*
 * Appends timestamped lines to a single log file, creating its directory and file once in the
 * static constructor. Logging is switched on only if that setup succeeds, so a failed setup
 * quietly turns LogTrace into a no-op. Write errors are also swallowed.
 */
using System;
using System.IO;

namespace GalnoRel
{
    class Helper
    {
        public static bool allowLogging = false;
        /// <summary>
        /// 20971520 bytes is 20 × 1024 × 1024. Once the file passes this size it is deleted and
        /// recreated empty.
        /// </summary>
        private static long logMaxSize = 20971520;
        private static string DirPath = null;
        public static string LogFileName = null;
        static Helper()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(DirPath))
                {
                    DirPath = @"C:\Program Files (x86)\Garledor LLC\GarledorClientService\Logs";
                }
                createLogDirectory(DirPath);
                LogFileName = DirPath + @"\OBMENOClientLog.txt";
                if (!File.Exists(LogFileName))
                {
                    File.Create(LogFileName).Close();
                }
                allowLogging = true;
            }
            catch
            {
                //do nothing
            }
        }

        private static void createLogDirectory(string dirPath)
        {
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
        }
        public static void LogTrace(string LogMessage)
        {
            try
            {

                if (allowLogging == true)
                {
                    // The size check runs before each write, so the file can exceed the limit by
                    // one message at most.
                    LimitLogSize();

                    StreamWriter sw = new StreamWriter(LogFileName, true);
                    sw.Write(DateTime.Now.ToString() + " ");
                    // Only the CRLF pair is removed, so a multi-line message lands on one line,
                    // while a lone LF stays.
                    sw.Write(LogMessage.Replace("\r\n", ""));
                    sw.Write(Environment.NewLine);
                    sw.Flush();
                    sw.Close();
                }

            }
            catch (Exception)
            {
                //do nothing
            }
        }
        static void LimitLogSize()
        {
            FileInfo f = new FileInfo(LogFileName);
            if (f.Length > logMaxSize)
            {
                f.Delete();
                File.Create(LogFileName).Close();
            }
        }

    }
}
