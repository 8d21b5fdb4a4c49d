namespace LogSettings
{
    /// <summary>
    /// 日志用户实体
    /// </summary>
    class LogIdentity
    {
        /// <summary>
        /// 日志名称
        /// </summary>
        internal string gHogbZXcL;
    }
}
