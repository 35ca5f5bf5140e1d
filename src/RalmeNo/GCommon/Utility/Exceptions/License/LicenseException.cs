using System;

namespace RalmeNo.GCommon.Utility.Exceptions.License
{
    /// <summary>
    /// Base of the licence exceptions.
    /// </summary>
    [Serializable]
    public class LicenseException : Exception
    {
    }
}
