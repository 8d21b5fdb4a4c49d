/*
 * Builds log file paths of the form BasePath, then name_ when a name is given, then yyyyMMdd, then
 * the extension, with _Exception placed before the extension for the exception file. By default
 * the base is the Logs folder under the application base directory and the extension is .log.
 */
using System;
using System.Collections.Concurrent;
using TORREBEX.Log;

namespace LogPaths
{
    class LogFilePath
    {
        /// <summary>
        /// 指定日志输出目录
        /// </summary>
        internal string BasePath = null;
        internal string Extension = null;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string BuildFileName(string logName)
        {
            // The default BasePath is passed through string.Format with logName, which leaves it
            // unchanged unless the path holds format braces, while any other BasePath is joined as
            // is. With name app the result is BasePath + app_yyyyMMdd.log; with an empty name it
            // is BasePath + yyyyMMdd.log.
            if (!string.IsNullOrEmpty(BasePath) &&
                BasePath == AppDomain.CurrentDomain.BaseDirectory + "Logs\\")
            {
                return string.Format(BasePath, logName) + (logName == "" ? "" : logName + @"_") +
            DateTime.Now.ToString("yyyyMMdd") + Extension;
            }
            else
            {
                return BasePath + (logName == "" ? "" : logName + @"_") +
            DateTime.Now.ToString("yyyyMMdd") + Extension;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string BuildFileNameWithSuffix(string logName)
        {
            // Same layout as BuildFileName with _Exception before the extension, for example
            // app_yyyyMMdd_Exception.log.
            if (!string.IsNullOrEmpty(BasePath) &&
            BasePath == AppDomain.CurrentDomain.BaseDirectory + "Logs\\")
            {
                return string.Format(BasePath, logName) + (logName == "" ? "" : logName + @"_") +
                DateTime.Now.ToString("yyyyMMdd") + @"_Exception" + Extension;
            }
            else
            {
                return BasePath + (logName == "" ? "" : logName + @"_") +
            DateTime.Now.ToString("yyyyMMdd") + @"_Exception" + Extension;
            }
        }

        /// <summary>
        /// 日志类 初始化
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LogFilePath()
        {
            BasePath = AppDomain.CurrentDomain.BaseDirectory + @"Logs\";
            Extension = ".log";
        }
    }

}
