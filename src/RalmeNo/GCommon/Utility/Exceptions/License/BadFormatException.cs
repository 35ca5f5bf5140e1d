/*
 * Serializable exception for license format errors, adding nothing to LicenseException but its
 * type.
 */
using System;

namespace RalmeNo.GCommon.Utility.Exceptions.License
{
    /// <summary>
    /// 性质：exception
    /// 抛出条件：许可证格式错误执行此操作
    /// </summary>
    [Serializable]
    public class BadFormatException : LicenseException
    {
        /// <summary>
        /// Only constructor; it takes no message, so callers cannot attach details through it.
        /// </summary>
        public BadFormatException()
        {
        }
    }
}
