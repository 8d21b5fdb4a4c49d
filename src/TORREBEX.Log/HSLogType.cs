namespace TORREBEX.Log
{
    /// <summary>
    /// 日志输出类型
    /// </summary>
    public enum HSLogType
    {
        Common
    }
}
