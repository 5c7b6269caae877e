/*
 * Writes the message and then the exception, both to standard error.
 */
using System;

namespace BelviFen.Log
{
    /// <summary>
    /// 日志
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// 把错误信息和异常写到标准错误输出
        /// </summary>
        public static void Error(string message, Exception e)
        {
            Console.Error.WriteLine(message);
            Console.Error.WriteLine(e);
        }
    }
}
