/*
 * Exception type with only a parameterless constructor, so it carries no custom message.
 */
using System;

namespace FrameworkCore
{
    /// <summary>
    ///     虚拟化的异常处理类
    /// </summary>
    public class VLException : Exception
    {
        public VLException()
        {
        }
    }
}
