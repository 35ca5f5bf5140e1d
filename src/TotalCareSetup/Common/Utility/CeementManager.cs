/*
 * Gathers usage events for the whole process and, when the user has opted in, writes them as a
 * checksummed XML file and starts an external dispatcher to send it. The static constructor
 * records session attributes once; writeElement buffers events under a lock; SendCeementInfo
 * checks the opt-in flag from an ini-style file, stamps the end time, builds a CeeLog from the
 * session attributes and the drained buffer, serializes it, adds a comment line, computes a CRC32
 * and writes <crc>.cee to the log folder. All paths come from CeeConfig and may contain
 * environment variables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Threading;

namespace TotalCareSetup.Common.Utility
{
    /// <summary>
    /// Raised for opt-in file problems and dispatcher launch failures, optionally wrapping the
    /// cause.
    /// </summary>
    public class CeeManagerException : Exception
    {
        public CeeManagerException(string msg) : base(msg) { }
        public CeeManagerException(string msg, Exception inner) : base(msg, inner) { }
    }

    public class CeementManager
    {
        #region Private Members
        private static CeeElementBuffer m_ceeElementBuffer;
        private static CeeConfig m_cfg;
        private static CeeLog m_CeeLog;

        /// <summary>
        /// The lock object is a string literal; literals are interned, so any code in the process
        /// that locks on the same text shares this lock.
        /// </summary>
        private static string SHARED_ACCESS = "AdvisorCeeWriterLock";
        /// <summary>
        /// Session-level name/value strings: start time, platform, brand, mode and version from the
        /// static constructor, plus etime, set again on every save.
        /// </summary>
        private static Hashtable m_sessionAtts = null;
        private static bool m_cachedOptedIn = false;
        /// <summary>
        /// The getter clears this and the setter sets it back once it has rewritten the file, so
        /// the next get reads the new flag.
        /// </summary>
        private static bool m_refreshOptIn = true;
        private static CeementManager m_CeementLogger = new CeementManager();
        #endregion Private Members

        #region Public Interface
        // Checks to see if HPCee is available for dispatching
        public static bool isCeeEnabled
        {
            // Runs the dispatcher with its app ID and the argument isenabled, waits up to 2000 ms,
            // and reports enabled only for a positive exit code. If the process cannot start, or
            // is still running when the wait ends so reading ExitCode throws, the result is false.
            get
            {
                bool cee_status = false;
                int waitExitTime = 2 * 1000;//time in msecs
                try
                {
                    using (Process HPCee = Process.Start(Environment.ExpandEnvironmentVariables(m_cfg.CeeAppPath), m_cfg.CeeAppID + " isenabled"))
                    {
                        HPCee.WaitForExit(waitExitTime);
                        cee_status = (HPCee.ExitCode > 0);
                    }
                }
                catch
                {
                    cee_status = false;
                }
                return cee_status;
            }
        }


        /// <summary>
        /// Opt-in mode for CEEMENT
        /// <para/>
        /// Getting it returns false for Opt-Out, true for Opt-In<para/>
        /// Setting it changes the value of CEEMENT Opted-in mode.<para/>
        /// <para/>
        /// Possible exceptions:<para/>
        /// - CeeMenet opt-in file not found<para/>
        /// - Can't change mode<para/>
        /// </summary>
        public static bool UserOptIn
        {
            get
            {
                // The file is read on the first get and after a set; other gets return the cached
                // flag without touching the disk.
                if (m_refreshOptIn)
                {
                    // cache it
                    FileInfo optInFileInfo = new FileInfo(Environment.ExpandEnvironmentVariables(m_cfg.SysOptInPath)) ;
                    // A missing file throws rather than reading as opted out, so callers such as
                    // SendCeementInfo must be ready for CeeManagerException.
                    if (!optInFileInfo.Exists)
                    {
                        throw new CeeManagerException("Unable to find Ceement opt-in file");
                    }
                    // opening file returns true if we are in Opted-in mode, false otherwise
                    m_cachedOptedIn = getOptInFlag(optInFileInfo);
                    m_refreshOptIn = false;
                }
                return m_cachedOptedIn;
            }
            set
            {
                // Copies the file line by line into a temp file, replacing every line that starts
                // with Track= by Track=1 or Track=0 and keeping all others; a file without such a
                // line gains none. The temp file then replaces the original by delete and move.
                FileInfo optInFileInfo = new FileInfo(Environment.ExpandEnvironmentVariables(m_cfg.SysOptInPath));
                if (optInFileInfo.Exists)
                {
                    // read the old ceement file
                    // rewrite lines into a new file (with Tracking flag change)
                    string newCeementFile = Path.GetTempFileName();
                    FileInfo newCeementFileInfo = new FileInfo(newCeementFile);
                    using (StreamReader oldCeeReader = optInFileInfo.OpenText())
                    {
                        using (StreamWriter newCeeStream = newCeementFileInfo.CreateText())
                        {
                            string line = null;
                            while ((line = oldCeeReader.ReadLine()) != null)
                            {
                                if (line.StartsWith("Track="))
                                {
                                    if (value == true)
                                    {
                                        newCeeStream.WriteLine("Track=1");
                                    }
                                    else
                                    {
                                        newCeeStream.WriteLine("Track=0");
                                    }
                                }
                                else
                                {
                                    newCeeStream.WriteLine(line);
                                }
                            }
                        }
                    }

                    {
                        // remove the old
                        // copy new into old
                        string oldfile = optInFileInfo.FullName;
                        try
                        {
                            // If the original cannot be deleted the setter throws, and the
                            // original stays as it was.
                            optInFileInfo.Delete();
                        }
                        catch
                        {
                            // throw exception
                            throw new CeeManagerException("Opt-in mode cannot be changed. Opt-In file might be in use by another application.");
                        }
                        try
                        {
                            newCeementFileInfo.MoveTo(oldfile);
                        }
                        catch (Exception e)
                        {
                            CommonLog.AddLogRecord(e, "Problem moving file.");
                        }
                        m_refreshOptIn = true;
                    }
                   
                }
                else
                {
                    throw new CeeManagerException("File, " + optInFileInfo.Name + ", doesn't exist");
                }
            }
        }
        #endregion Public Interface
        /// <summary>
        /// Finds the first line starting with Track= and parses the rest as an integer: Track=0
        /// gives false, Track=1 or Track=7 gives true, and an empty or non-numeric value such as
        /// Track=yes fails to parse and gives false. No Track= line, or no file, also gives false.
        /// </summary>
        private static bool getOptInFlag( FileInfo optInFileInfo )
        {
            bool isEnabled = false;
            if ( optInFileInfo.Exists )
            {
                using ( StreamReader reader = optInFileInfo.OpenText() )
                {
                    string line = null;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith("Track="))
                        {
                            break;
                        }
                    }
                    // line is null only when the loop ran out of lines without a match.
                    if ( line != null )
                    {
                        string str = line.Substring("Track=".Length);
                        if ( str != null )
                        {
                            try
                            {
                                int val = Convert.ToInt32(str);
                                if (val == 0)
                                {
                                    isEnabled = false;
                                }
                                else
                                {
                                    isEnabled = true;
                                }
                            }
                            catch
                            {
                                isEnabled = false;
                            }
                        }
                    }
                }
            }
            return isEnabled;
        }
        
        // Saves the CEE file and launches Ceement to dispatch it
        public static void SendCeementInfo()
        {
            // Only send if CEEMENT is opted-in
            if (UserOptIn)
            {
                // Reaching here needs the opt-in getter to succeed; a missing opt-in file throws
                // before anything is saved, and an opted-out user gets neither a file nor a
                // launch.
                SaveToCeeFile();
                try
                {
                    // The dispatcher gets only the app ID and is not waited on; a start failure is
                    // rethrown as CeeManagerException after the file is already written.
                    Process.Start(Environment.ExpandEnvironmentVariables(m_cfg.CeeAppPath), m_cfg.CeeAppID);
                }
                catch (Exception ex)
                {
                    throw new CeeManagerException("Error occured while launching Ceement", ex);
                }
            }
        }
        
        // Constructor
        static CeementManager()
        {
            // fire up the config file first so can get opt-in state.
            m_cfg = CeeConfig.Default;
            
            // Runs on first use of the class. Utils.m_GlobalSettings must already hold PLATFORM,
            // BRAND, APPMODE and VERSION values of the right types; a failure here surfaces as
            // TypeInitializationException and leaves the class unusable for the rest of the
            // process.
            m_sessionAtts = new Hashtable();
            m_ceeElementBuffer = new CeeElementBuffer();
            m_ceeElementBuffer.Seq = 1;
            // A 24-hour clock, with slashes and colons whatever the current culture's separators;
            // UTC is copied literally.
            string stime = string.Format(CultureInfo.InvariantCulture, "{0:MM/dd/yyyy HH:mm:ss UTC}", DateTime.Now.ToUniversalTime());
            m_sessionAtts["stime"] = stime;
            Utils.ePlatform platform = (Utils.ePlatform)Utils.m_GlobalSettings[Utils.eGlobalVariables.PLATFORM];
            m_sessionAtts["platform"] = platform.ToString();
            Utils.eBrand brand = (Utils.eBrand)Utils.m_GlobalSettings[Utils.eGlobalVariables.BRAND];
            m_sessionAtts["brand"] = brand.ToString();
            Utils.eAPPLAUNCHMODES mode = (Utils.eAPPLAUNCHMODES)Utils.m_GlobalSettings[Utils.eGlobalVariables.APPMODE];
            m_sessionAtts["mode"] = mode.ToString();            
            m_sessionAtts["version"] = Utils.m_GlobalSettings[Utils.eGlobalVariables.VERSION].ToString();
            
        }
        
        // Creates a new CEE Log to write session info and
        // and Element List two
        private static void createNewCeeLog()
        {
            // A fresh CeeLog per save: session attributes are copied in Hashtable order, which is
            // unspecified, and the buffer is drained, so each event is written once.
            m_CeeLog = new CeeLog(m_cfg.CeeAppID);
            foreach (string key in m_sessionAtts.Keys)
            {
                m_CeeLog.addSessionAttribute(key, (string)m_sessionAtts[key]);
            }
            m_CeeLog.addElements(m_ceeElementBuffer.getElements());
        }
        
        // Writes the CEEMENT Information to the corresponding CEE file
        private static void SaveToCeeFile()
        {
            string etime = string.Format(CultureInfo.InvariantCulture, "{0:MM/dd/yyyy HH:mm:ss UTC}", DateTime.Now.ToUniversalTime());
            // etime is replaced on each save, so the file carries the time of the latest save.
            m_sessionAtts["etime"] = etime;
            createNewCeeLog();
            string logPath = Environment.ExpandEnvironmentVariables(m_cfg.CeeLogPath);
            if (!Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }                
            // The serialized stream starts with the XML declaration line, which is read and
            // dropped before the copy.
            MemoryStream ceeLogStream = serializeCeeLog(m_CeeLog);
            using (StreamReader ceeLogReader = new StreamReader(ceeLogStream))
            {
                try
                {
                    using (MemoryStream ceeStream = new MemoryStream())
                    {
                        using (Stream ceeBufStream = new BufferedStream(ceeStream))
                        {
                            using (StreamWriter ceeStreamWriter = new StreamWriter(ceeBufStream))
                            {
                                // skip down to next line skipping over <?XML
                                ceeLogReader.ReadLine();

                                // plug in CEEMENT data here
                                createCeeStream(ceeLogReader, ceeStreamWriter);
                                // createCeeStream has flushed the writer into the BufferedStream;
                                // seeking it pushes any buffered bytes to the MemoryStream and
                                // rewinds, so the checksum sees the whole content: the comment
                                // line followed by the XML without its declaration.
                                ceeBufStream.Seek(0, SeekOrigin.Begin);

                                // then create crc checksum
                                CRC32Util crcUtil = new CRC32Util();
                                // The checksum becomes the file name, so a CRC of 305419896 gives
                                // 305419896.cee; identical content maps to the same name and
                                // overwrites the earlier file.
                                long crc = crcUtil.getCRC32((BufferedStream)ceeBufStream);
                                // The checksum pass may leave the position anywhere, so the stream
                                // is rewound again before copying.
                                ceeBufStream.Seek(0, SeekOrigin.Begin);

                                // do the file dump
                                string line = null;
                                StreamWriter ceeFileWriter = null;
                                StreamReader ceeFileReader = null;
                                try
                                {
                                    ceeFileWriter = new StreamWriter(logPath + "\\" + crc + ".cee");
                                    ceeFileReader = new StreamReader(ceeBufStream);
                                    while ((line = ceeFileReader.ReadLine()) != null)
                                    {
                                        ceeFileWriter.WriteLine(line);
                                    }
                                    ceeFileWriter.Close();
                                }
                                finally
                                {
                                    // The finally closes the file even if the copy loop throws;
                                    // closing an already closed writer does nothing.
                                    if (ceeFileWriter != null)
                                    {
                                        try
                                        {
                                            ceeFileWriter.Close();
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (ceeLogReader != null)
                    {
                        ceeLogReader.Close();
                    }
                    if (ceeLogStream != null)
                    {
                        ceeLogStream.Close();
                    }
                }
            }
        }
        
        // Adds XML Element information to internal buffer for later dispatching
        public static void writeElement(string name, string type, Hashtable attributes)
        {
            // Callable from any thread; the lock keeps the counter, the list and the returned
            // index consistent while an element and its attributes are added.
            ICeeElementSequence seq = null;
            try
            {
                Monitor.Enter(SHARED_ACCESS);
                seq = m_ceeElementBuffer.addElement(name, type);
                if (attributes != null)
                {
                    foreach (string key in attributes.Keys)
                    {
                        // Values are cast to string; a non-string value throws, the exception is
                        // swallowed below, and the element stays in the buffer with only the
                        // attributes added before it.
                        m_ceeElementBuffer.addElementAttribute(seq, key, (string)attributes[key]);
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
            finally
            {
                Monitor.Exit(SHARED_ACCESS);
            }
        }

        // Serializes the CEE logs into a XML doc.
        // The serialized memory stream is returned
        private static MemoryStream serializeCeeLog(CeeLog ceeLog)
        {
            // The empty prefix mapping stops the serializer from adding xsi and xsd namespace
            // declarations to the payload root.
            MemoryStream memStream = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(typeof(CeeLog));
            XmlSerializerNamespaces xsn = new XmlSerializerNamespaces();
            xsn.Add("", "");
            serializer.Serialize(memStream, ceeLog, xsn);
            memStream.Seek(0, SeekOrigin.Begin); // Rewind so that can read in the file from the beginning.
            
            return memStream;
        }
        
        
        private static void createCeeStream( StreamReader ceeLogReader, StreamWriter ceeStreamWriter )
        {
            // The configured Comment, when non-empty, becomes an XML comment line ahead of the
            // payload, so it is part of the checksummed content.
            if ( m_cfg.Comment != null && m_cfg.Comment.Length > 0 )
            {
                ceeStreamWriter.WriteLine("<!--" + m_cfg.Comment + "-->");
            }
            string inline;
            while ((inline = ceeLogReader.ReadLine()) != null)
            {
                ceeStreamWriter.WriteLine( inline );
            }
            // Flush moves the text into the underlying stream before the caller seeks and
            // checksums it.
            ceeStreamWriter.Flush();
        }
    }
}
