using System;
using System.Runtime.InteropServices;

namespace TotalCareSetup.Common.Utility
{
    /// <summary>
    /// The COPYDATASTRUCT structure contains data to be passed between processes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;   // Specifies data to be passed.
        public int cbData;      // Specifies the size, in bytes, of the buffer pointed to by the lpData member.
        public IntPtr lpData;   // Pointer to buffer to be passed to the receiving application. This member can be NULL.
    }
}
