namespace TORREBEX.Log
{
    /// <summary>
    /// 日志级别，越严重数值越小（ TRACE < DEBUG < INFO < WARN < ERROR < FATAL  )
    /// </summary>
    public enum HSLogLevel
    {
        FATAL = 0,
        ERROR = 1,
        WARN = 2,
        INFO = 3,
        DEBUG = 4,
        TRACE = 5
    }
}
