/*
 * Reads and writes one INI file through the Win32 private-profile functions, using the path stored
 * at construction. Single values go through the string calls, while SectionNames and the
 * section-level methods exchange NUL-separated lists, splitting them into arrays or joining them
 * from arrays. Every call opens the file by path, so changing path redirects later calls.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

#endregion

namespace TotalCareSetup.Common.Utility
{
    public class IniFile   // revision 4
    {
        public string path;

        [DllImport("kernel32")]
        static extern bool WritePrivateProfileString(string section, string key, 
                                                     string val, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, 
                                                  string def, StringBuilder retVal, 
                                                  int size, string filePath);
        
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        static extern UInt32 GetPrivateProfileSectionNames( IntPtr lpszReturnBuffer, 
                                                            UInt32 nSize, 
                                                            string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        static extern bool WritePrivateProfileSection( string lpAppName, 
                                                       byte[] lpString, 
                                                       string lpFileName);

        [DllImport("kernel32", CharSet = CharSet.Ansi, SetLastError = true)]
        static extern UInt32 GetPrivateProfileSection( string lpAppName,
                                                        byte[] lpReturnedString,
                                                        UInt32 nSize, string lpFileName);
                
        /// <summary>
        /// Windows looks up a path without a folder in the Windows directory, not the working
        /// directory.
        /// </summary>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// The Win32 result is discarded. A null Value deletes the key, and a null Key deletes the
        /// whole section.
        /// </summary>
        public void WriteStringValue(String Section, String Key, String Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// A missing key or section yields an empty string, and values longer than 254 characters
        /// come back cut short.
        /// </summary>
        public String ReadStringValue(String Section, String Key)
        {
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }

        /// <summary>
        /// For sections A and BC the buffer holds 'A\0BC\0\0' and the count is 5, excluding the
        /// last NUL. The copied text 'A\0BC\0' loses its final NUL and splits into A and BC. No
        /// sections, or no file, returns null.
        /// </summary>
        public string[] SectionNames()
        {
            UInt32 MAX_BUFFER = 32767; // defined max

            // Allocate a buffer to contain a copy of key names
            IntPtr pReturnedString = Marshal.AllocCoTaskMem((int)MAX_BUFFER);

            // Use the pointer - returns the number of characters written to the buffer
            UInt32 bytesReturned = GetPrivateProfileSectionNames(pReturnedString, 
                                                                 MAX_BUFFER,
                                                                 this.path);

            // Check the result
            if (bytesReturned == 0)
            {
                Marshal.FreeCoTaskMem(pReturnedString);
                return null;
            }

            // Copy the returned data into a string.
            String strReturned =  Marshal.PtrToStringAnsi(pReturnedString, (int)bytesReturned);
            
            // Free the allocated memory
            Marshal.FreeCoTaskMem(pReturnedString);

            // remove last double-null, then split the string at the "\0"
            // Trim() not needed here             
            string[] sections =  strReturned.Substring(0, strReturned.Length - 1).Split(new Char[] { '\0'});

            return sections;
        }

        /// <summary>
        /// The buffer size passed is 32767, one less than the array. Entries come back as
        /// NUL-separated 'key=value' lines, and each byte is widened to a char unchanged, so
        /// non-ASCII bytes map by value. Returns true in every case, with an empty array for a
        /// missing or empty section.
        /// </summary>
        public Boolean GetPrivateProfileSection( String sectionName, out String[ ] entries )
        {
            List<String> sectionContent = new List<String>();
            byte[] buffer = new byte[32768];
            UInt32 bufferSize = (UInt32) buffer.GetUpperBound(0);

            UInt32 strReturned = GetPrivateProfileSection(sectionName, buffer, bufferSize, this.path);
            if (strReturned > 0)
            {
                StringBuilder content = new StringBuilder();
                for (int i = 0; i < strReturned; i++)
                {
                    if (buffer[i] != 0)
                    {
                        content.Append((char)buffer[i]);
                    }
                    else if (content.Length > 0)
                    {
                        sectionContent.Add(content.ToString());
                        content = new StringBuilder();
                    }
                }
            }

            entries = sectionContent.ToArray( );
            return true;
        }

        /// <summary>
        /// ['a=1', 'b=2'] becomes 'a=1\0b=2\0' and then gains a second NUL. The section's previous
        /// contents are replaced.
        /// </summary>
        public bool WritePrivateProfileSection(string sectionName, string[] entries)
        {
            string finalString = string.Join("\0", entries) + "\0";
            // Passed as bytes with the closing double NUL: a marshalled string ends at its first NUL under Mono.
            return WritePrivateProfileSection(sectionName, Encoding.Default.GetBytes(finalString + "\0"), this.path);
        }
    }
}
