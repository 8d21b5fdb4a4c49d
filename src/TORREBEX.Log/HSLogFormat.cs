namespace TORREBEX.Log
{
    /// <summary>
    /// 日志格式
    /// </summary>
    public enum HSLogFormat
    {
        Common,
        Exception
    }
}
