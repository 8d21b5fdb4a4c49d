/*
 * Turns one LogInfo into text: the time to the millisecond, the level, the process and thread ids,
 * the user name, an optional location and the message. The Exception format adds the exception's
 * string form on the next line.
 */
using System;

namespace TORREBEX.Log
{
    class FormatContent
    {
        /// <summary>
        /// 生成一条日志的文本，以换行结尾
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string BuildLogContent(HSLogFormat format, LogInfo entry)
        {
            // A null or empty location adds nothing, so no double space appears; a location of
            // "A.B()" gives "[user] A.B() msg".
            string content = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}:{3}] [{4}] {5}{6}",
                entry.dtLogTime, entry.eLogLevel, entry.strPID, entry.strTID, entry.strUserName,
                string.IsNullOrEmpty(entry.strLocation) ? "" : entry.strLocation + " ", entry.strMessage) + Environment.NewLine;
            if (format == HSLogFormat.Exception)
            {
                // If ex is null, concatenation adds an empty string, and only the newline remains.
                content += entry.ex + Environment.NewLine;
            }
            return content;
        }
    }
}
