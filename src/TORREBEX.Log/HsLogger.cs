/*
 * Holds a single static log-file encoding setting shared process-wide.
 */
using System.Text;

namespace TORREBEX.Log
{
    public static class HsLogger
    {
        /// <summary>
        /// 日志文件编码，为空时在打开文件时选择
        /// </summary>
        public static Encoding EncodingCode = null;
    }
}
