/*
 * Reads and writes one opt-in flag, UpdatesAlerts, in an INI-style file whose path comes from
 * expanding environment variables in FILE_PATH. The getter parses the first line that begins with
 * "UpdatesAlerts=" as an integer. The setter rewrites the whole file through a temporary copy with
 * that line replaced, then swaps the copy into place. Both throw CeeManagerException when the file
 * is missing.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace TotalCareSetup.Common.Utility
{
    public class ProductManager
    {

        static readonly string FILE_PATH = "%programfiles%\\MellaDor\\SDP\\productoptinout.ini";
        static readonly string FLAG_NAME = "UpdatesAlerts";
        /// <summary>
        /// Written on each read of UserOptIn. The getter always re-reads the file instead of
        /// returning this value.
        /// </summary>
        private static bool m_cachedOptedIn = false;


        /// <summary>
        /// Returns true only when the file exists, a line starts with flag + "=", and the text
        /// after it parses as a nonzero integer. For example, "UpdatesAlerts=2" gives true and
        /// "UpdatesAlerts=0" gives false. "UpdatesAlerts=yes" or an empty value throws inside
        /// Convert.ToInt32, which is caught and returns false.
        /// </summary>
        private static bool getOptInFlag(FileInfo optInFileInfo, string flag)
        {
            bool optInFlag = false;
            if (optInFileInfo.Exists)
            {
                using (StreamReader sr = optInFileInfo.OpenText())
                {
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Only the first matching line counts. If none matches, line ends as null
                        // and the result stays false.
                        if (line.StartsWith(flag + "="))
                            break;
                    }
                    if (line != null)
                    {
                        string optInFlagValue = line.Substring(
                            (flag + "=").Length);
                        if (optInFlagValue != null)
                        {
                            try
                            {
                                int iOptedInFlag = Convert.ToInt32(optInFlagValue);
                                if (iOptedInFlag == 0)
                                {
                                    optInFlag = false;
                                }
                                else
                                {
                                    optInFlag = true;
                                }
                            }
                            catch
                            {
                                optInFlag = false;
                            }
                        }
                    }
                }
            }
            return optInFlag;
        }

        static public bool UserOptIn
        {
            get
            {
                // Unlike getOptInFlag, which treats a missing file as false, the getter throws.
                FileInfo optInFileInfo = new FileInfo(Environment.ExpandEnvironmentVariables(FILE_PATH));
                if (!optInFileInfo.Exists)
                {
                    throw new CeeManagerException("Unable to find Ceement opt-in file");
                }
                m_cachedOptedIn = getOptInFlag(optInFileInfo, FLAG_NAME);
                return m_cachedOptedIn ;
            }
            set
            {
                FileInfo optInFileInfo = new FileInfo(Environment.ExpandEnvironmentVariables(FILE_PATH));
                if (optInFileInfo.Exists)
                {
                    string strTempFileName = Path.GetTempFileName();
                    FileInfo tempFileInfo = new FileInfo(strTempFileName);
                    using (StreamReader sr = optInFileInfo.OpenText())
                    {
                        using (StreamWriter sw = tempFileInfo.CreateText())
                        {
                            string line = null;
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Every line with the flag prefix is replaced by "=1" or "=0", and
                                // all other lines are copied unchanged. If no such line exists,
                                // the file is rewritten without adding one.
                                if (line.StartsWith(FLAG_NAME + "="))
                                {
                                    if (value)
                                        sw.WriteLine(FLAG_NAME + "=1");
                                    else
                                        sw.WriteLine(FLAG_NAME + "=0");
                                }
                                else
                                    sw.WriteLine(line);
                            }
                        }
                    }
                    string optInFileName = optInFileInfo.FullName;
                    //Must close file before moving
                    try
                    {
                        // The original is deleted before the move because MoveTo does not
                        // overwrite an existing file. A failed delete throws and leaves the
                        // original in place.
                        optInFileInfo.Delete();
                    }
                    catch
                    {
                        throw new CeeManagerException("Opt-in mode cannot be changed. Opt-In file might be in use by another application.");
                        // This may cause the temp file to not get deleted
                        
                    }
                    try
                    {
                        // A failed move is only logged. By then the original has been deleted, so
                        // the file is missing and the next read of UserOptIn throws.
                        tempFileInfo.MoveTo(optInFileName);
                    }
                    catch (Exception moveEx)
                    {
                        CommonLog.AddLogRecord(moveEx, "Problem moving file.");
                    }
                }
                else
                {
                    throw new CeeManagerException("File, " + optInFileInfo.Name + ", doesn't exist");
                }
            }
        }
    }
}
