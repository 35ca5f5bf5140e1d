/*
 * Declares Win32 entry points for finding, placing, showing and messaging windows, reading INI
 * files, and querying the platform and process. It also holds the RECT layout and the flag and
 * handle constants these calls take. All members are static and call the native function directly,
 * so results are raw Win32 return values. Only OpenProcessToken records its error code for
 * Marshal.GetLastWin32Error.
 */
#region Using directives

using System;
using System.Text;
using System.Runtime.InteropServices;
using IXVEVO.Framework.Interop;

#endregion

namespace TotalCareSetup.Common.Utility
{
    #region CInteropServices Class

    /* This is a class which contains must of WinAPI functions decalrations from the provider 
     * File and utility methods. Methods are static, no instance of this class is required. */
    public struct RECT
    {
        /// <summary>
        /// The order left, top, right, bottom must match the native RECT, since a C# struct is laid
        /// out sequentially by default. Width is right minus left, so 100 and 740 give 640.
        /// </summary>
        public int left; //x1        
        public int top; //y1
        public int right; //x2
        public int bottom; //y2
        
        public
        RECT(int _left, int _top, int _right, int _bottom)
        {
            this.left = _left;
            this.top = _top;
            this.right = _right;
            this.bottom = _bottom;
        }
    }

    // class of constants used in the API
    public class CInteropServices
    {
        #region constant fields

        /// <summary>
        /// SWP_ flags are OR-ed into SetWindowPos's UInt32 _uflags, so the Int32 result needs a
        /// cast. SWP_NOSIZE | SWP_NOMOVE is 0x3 and changes only the Z order.
        /// </summary>
        public const Int32 SWP_NOSIZE = 0x1;
        public const Int32 SWP_NOMOVE = 0x2;
        public const Int32 SWP_NOZORDER = 0x4;
        public const Int32 SWP_NOREDRAW = 0x8;
        public const Int32 SWP_NOACTIVATE = 0x10;
        public const Int32 SWP_FRAMECHANGED = 0x20;  /* The frame changed: send WM_NCCALCSIZE */
        public const Int32 SWP_SHOWWINDOW = 0x40;
        public const Int32 SWP_HIDEWINDOW = 0x80;
        public const Int32 SWP_NOCOPYBITS = 0x100;
        public const Int32 SWP_NOOWNERZORDER = 0x200;  /* Don't do owner Z ordering */
        public const Int32 SWP_NOSENDCHANGING = 0x400;  /* Don't send WM_WINDOWPOSCHANGING */
        public const Int32 SWP_DEFERERASE = 0x2000;
        public const Int32 SWP_ASYNCWINDOWPOS = 0x4000;   
        /// <summary>
        /// These are placement values for _hwnd_insert_after in SetWindowPos, not real window
        /// handles.
        /// </summary>
        public readonly static IntPtr HWND_TOPMOST = new IntPtr(-1);
        public readonly static IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        public readonly static IntPtr HWND_TOP = new IntPtr(0);
        public readonly static IntPtr HWND_BOTTOM = new IntPtr(1);  

        /// <summary>
        /// For EM_GETLINE the first word of the receiving buffer must hold its size before the
        /// message is sent.
        /// </summary>
        public const Int32 EM_GETLINECOUNT = 0xBA; // Oxba = 186
        public const Int32 EM_GETLINE = 0xC4;// Oxc4 = 196        


        #endregion

        #region GetWindowRect
        [DllImport("user32.dll")]
        public static extern Boolean GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// _x and _y are ignored under SWP_NOMOVE, and _cx and _cy under SWP_NOSIZE.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern Boolean SetWindowPos( IntPtr _hwnd, IntPtr _hwnd_insert_after,
                                                   Int32 _x, Int32 _y, Int32 _cx, Int32 _cy,
                                                   UInt32 _uflags );

        [DllImport("user32.dll")]
        public static extern Boolean SetForegroundWindow( IntPtr _hwnd );
        #endregion
                                
        #region Windows Search Methods
        
        /// <summary>
        /// Returns IntPtr.Zero when no top-level window matches, and a null argument matches any
        /// class or title.
        /// </summary>
        [DllImport ("user32.dll")]
        public static extern IntPtr FindWindow(string _class_name, string _window_name);
        
        //use when header name is unsigned char not short !!!
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr FindWindowEx( IntPtr _parent_hwnd, IntPtr childAfter,
                                                  string _lpsz_class, string _lpsz_window);
        #endregion

        #region Windows Message Methods
         
            //send string message this works...
        [DllImport("User32.Dll")]
        public static extern Int32 SendMessage( IntPtr _hwnd, Int32 _msg, Int32 _wparam, StringBuilder _lparam);

        //overload for WM_COPYDATA...
        [DllImport("user32.dll")]
        public static extern Int32 SendMessage(IntPtr _hwnd, UInt32 _msg,
                                                    IntPtr _wparam, IntPtr _lparam);

        /// <summary>
        /// The int array is pinned and passed as a pointer to its first element, so the window can
        /// write into it.
        /// </summary>
        [DllImport("User32.DLL")]
        public static extern Int32 SendMessage(IntPtr hWnd, int msg, int wParam, int[] lParam);

        /// <summary>
        /// Queues the message and returns at once, while SendMessage waits until the window
        /// procedure has handled it.
        /// </summary>
        [DllImport("User32.Dll")]
        public static extern bool PostMessage(IntPtr _hwnd, uint _msg, IntPtr _wparam, IntPtr _lparam);

        //use when header name is unsigned char not short !!!
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern Int32 GetClassName(IntPtr _hwnd,
                                                StringBuilder _class_name, 
                                                Int32 _max_count);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr _hwnd, UInt32 ucmd);
        #endregion

        #region Enumerate Child Window
         // Use handle specified as parent.
        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr _hwnd,
                            EnumChildProcDelegate _lpEnumFunc, IntPtr _lparam);

        // The delegate routine.
        public delegate bool EnumChildProcDelegate(IntPtr _hwnd, IntPtr _lparam);

        /* Parent is null - enumerate all windows in the upper z-order level. */
        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsProcRoutine _lpEnumFunc,
                                              IntPtr _lparam);

        // The delegate routine.
        public delegate bool EnumWindowsProcRoutine(IntPtr _hwnd, System.IntPtr _lparam);
        #endregion

        #region Show Window Methods
        [DllImport("user32.dll")]
        public static extern bool IsIconic(IntPtr _hwnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr _hwnd, UInt32 _cmd_show);

        /// <summary>
        /// Posts the show request to the window's own thread, so the caller does not wait on
        /// another thread's window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr _hwnd, UInt32 _cmd_show);

        /// <summary>
        /// This is the same native SendMessage with int arguments and a Boolean result, where any
        /// non-zero return reads as true. Overloads are chosen by argument types, so a handle
        /// followed by three ints binds here.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern Boolean SendMessage(IntPtr _hwnd, int _msg, int _wparam, int _lparam);
        #endregion

        // Others...
        #region ini file read & write

        [DllImport("kernel32")]
        public static extern bool WritePrivateProfileString(String _section, String _key,
                                                            String _val, String _filePath);

        /// <summary>
        /// The A export is used because the default character set is Ansi. Returns the characters
        /// copied without the NUL, copies _def for a missing key, and cuts longer values to _size -
        /// 1.
        /// </summary>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(String _section, String _key, String _def,
                                                            StringBuilder _retVal, int _size, String _filePath);         

        #endregion

        #region Platform and 64-Bit Test

        /// <summary>
        /// The structure's size field must be set before the call, or the call fails.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

        [DllImport("kernel32.dll")]
        public static extern bool GetProductInfo(int dwOSMajorVersion, int dwOSMinorVersion, int dwSpMajorVersion, int dwSpMinorVersion, ref int pdwReturnedProductType);

        /// <summary>
        /// isWow64Process is true only for a 32-bit process on 64-bit Windows, so a 64-bit process
        /// also gets false.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool IsWow64Process(IntPtr hProcess, ref bool isWow64Process);
        #endregion

        #region Process
        [DllImport("Advapi32.dll", SetLastError = true)]
        public static extern Int32 OpenProcessToken(IntPtr _process_handle,
                                                    TOKEN_ACCESS _desired_access,
                                                    out IntPtr _token_handle);

        [DllImport("kernel32.dll", EntryPoint = "GetStartupInfoW")]
        public static extern void GetStartupInfo(out STARTUPINFO _lpStartupInfo);

        /// <summary>
        /// Returns a pseudo-handle to this process that needs no closing.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GetCurrentProcess();

        #endregion
         

        /// <summary>
        /// Passing -1 for both sizes asks Windows to trim the working set as far as it can.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize( IntPtr handle, int minimumWorkingSetSize,
                                                            int maximumWorkingSetSize);

    }
    #endregion

}
