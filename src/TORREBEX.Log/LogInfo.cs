/*
 * Carries one entry's fields; BuildLogContent reads the time, level, ids, user, location and
 * message, and reads ex for the Exception format.
 */
using System;

namespace TORREBEX.Log
{
    /// <summary>
    /// 一条日志
    /// </summary>
    class LogInfo
    {
        internal DateTime dtLogTime;
        internal HSLogFormat eLogFormat;
        internal HSLogLevel eLogLevel;
        internal HSLogType eLogType;
        internal Exception ex;
        internal string strLocation;
        internal string strPID;
        internal string strTID;
        internal string strUserName;
        internal string strMessage;
    }
}
