using System;

namespace TORREBEX.Log
{
    class FormatContent
    {
        /// <summary>
        /// 生成一条日志的文本，以换行结尾
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string BuildLogContent(HSLogFormat o, LogInfo s)
        {
            string content = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}:{3}] [{4}] {5}{6}",
                s.dtLogTime, s.eLogLevel, s.strPID, s.strTID, s.strUserName,
                string.IsNullOrEmpty(s.strLocation) ? "" : s.strLocation + " ", s.strMessage) + Environment.NewLine;
            if (o == HSLogFormat.Exception)
            {
                content += s.ex + Environment.NewLine;
            }
            return content;
        }
    }
}
