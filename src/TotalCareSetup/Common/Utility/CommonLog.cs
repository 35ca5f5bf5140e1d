/*
 * Logs to two sinks, each switched on by settings: an XML trace file through an
 * XmlStreamTraceListener added to the global Trace listeners, and the Windows event log. The
 * static constructor opens the trace file once and hooks process exit to flush and close it.
 * AddLogRecord overloads write plain messages or exception details to every enabled sink and
 * swallow sink failures, so writing a record does not throw; only creation and closing take the
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace TotalCareSetup.Common.Utility
{
    public class CommonLog
    {
        /// <summary>
        /// Interned string literal used as the lock; code locking on the same text elsewhere shares
        /// it.
        /// </summary>
        private static string _lock = "loglock";
        #region Moved from UtilityPrivateAPI
        private static FileStream _streamTrace = null;
        private static XmlStreamTraceListener _xstl = null;
        /// <summary>
        /// True once a trace file has been opened, or after a failed delete; it decides whether an
        /// existing file is deleted and whether the file is opened with Create or Append.
        /// </summary>
        private static bool _active = false;
        private const string blankSpace = " ";

        static CommonLog()
        {
            try
            {
                // On process exit the handler flushes and closes the trace, so buffered records
                // reach the file.
                AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
                CreateTrace();
            }
            catch (Exception ex)
            {
                // These messages go only to whatever other Trace listeners exist, such as the
                // default debug output.
                Trace.WriteLine("CommonLog: Could not create Trace Listener.");
                Trace.WriteLine("\tException: " + ex.ToString());
            }
        }

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            try
            {
                CloseTrace();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CommonLog: Could not close Trace Listener.");
                Trace.WriteLine("\tException: " + ex.ToString());
            }
        }

        /// <summary>
        /// This function created the trace object
        /// </summary>
        private static void CreateTrace()
        {
            lock (_lock)
            {
                if (Properties.Settings.Default.TraceOn)
                {
                    try
                    {
                        string setupLogPath = Environment.ExpandEnvironmentVariables(Properties.Settings.Default.GlobalTraceLogFile);
                        try
                        {
                            // An earlier log is deleted only before the first trace file of the
                            // process is opened.
                            if (File.Exists(setupLogPath) && !_active)
                            {
                                File.Delete(setupLogPath);
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("CommonLog.CreateTrace(): Problem deleting existing log.");
                            Trace.WriteLine("\tException: " + ex.ToString());
                            // Marking active after a failed delete makes the file open with
                            // Append, which keeps the existing file rather than truncating it.
                            _active = true;
                        }
                        
                        string directory = Path.GetDirectoryName(setupLogPath);
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }                        

                        _streamTrace = new FileStream(setupLogPath, (_active) ? FileMode.Append : FileMode.Create);
                        _xstl = new XmlStreamTraceListener(_streamTrace, Properties.Settings.Default.TraceName);
                        // Added to the global listener collection, so every Trace write in the
                        // process, not only AddLogRecord, reaches this file.
                        Trace.Listeners.Add(_xstl);

                        if (!_active)
                        {
                            _active = true;
                        }                    
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("CommonLog.CreateTrace(): Could not create Trace Listener.");
                        Trace.WriteLine("\tException: " + ex.ToString());
                        // With _xstl null every writer below skips the trace file, while event
                        // logging still works.
                        _xstl = null;
                        if (_active)
                        {
                            _active = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This function closes trace object
        /// </summary>
        private static void CloseTrace()
        {            
            // Flushes and removes this listener before closing the rest; the finally clears
            // _active even if closing fails.
            lock (_lock)
            {
                if (Properties.Settings.Default.TraceOn)
                {
                    try
                    {
                        try
                        {
                            Trace.Flush();
                            if (_xstl != null)
                            {
                                _xstl.Flush();
                                _xstl.Close();
                                Trace.Listeners.Remove(_xstl);
                                _xstl.Dispose();
                            }
                            Trace.Flush();
                            // Trace.Close flushes and closes every listener still registered, not
                            // only this one.
                            if (Trace.Listeners.Count > 0)
                            {
                                Trace.Close();
                            }
                            if (_active)
                            {
                                _active = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("CommonLog.CloseTrace(): Could not close Trace Listener.");
                            Trace.WriteLine("\tException: " + ex.ToString());
                        }
                    }
                    finally
                    {
                        if (_active)
                        {
                            _active = false;
                        }
                    }
                    
                }
            }
        }


        /// <summary>
        /// Pushes buffered trace records to disk without closing; runs without the lock.
        /// </summary>
        public static void Flush()
        {
            if (Properties.Settings.Default.TraceOn)
            {
                try
                {
                    if (_xstl != null)
                    {
                        _xstl.Flush();
                    }
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// This function adds a new entry to the Application Log.
        /// </summary>
        public static void AddLogRecord(string p)
        {
            // Write to the TRACEFILE
            if (Properties.Settings.Default.TraceOn)
            {
                try
                {
                    // Write adds no line break, and _xstl is null when tracing could not be
                    // opened, in which case the message reaches only the event log.
                    if (_xstl != null)
                        _xstl.Write(p);
                }
                catch
                {
                }
            }

            // Write to the application event log
            if (Properties.Settings.Default.EventLoggingOn)
            {
                string sSource;
                // Entries use the configured source name; if that source is not registered and
                // cannot be created, WriteEntry throws and the record is dropped.
                sSource = Properties.Settings.Default.EventSystemProviderName;
                try
                {
                    EventLog.WriteEntry(sSource, p, EventLogEntryType.Information);
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// This function adds a new entry to the Application Log.
        /// </summary>
        public static void AddLogRecord(Exception ex)
        {
            // Write to the TRACEFILE
            if (Properties.Settings.Default.TraceOn)
            {
                try
                {
                    if (_xstl != null)
                    {
                        // The trace gets the inner exception and stack trace through Fail, without
                        // ex.Message; a null inner exception contributes an empty string. The
                        // event log entry below does include the message.
                        _xstl.Fail(ex.InnerException + CommonLog.blankSpace + ex.StackTrace);
                        _xstl.Flush();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Write to the application event log
            if (Properties.Settings.Default.EventLoggingOn)
            {
                string sSource;                
                string sEvent;

                // This overload uses a fixed source literal instead of the configured
                // EventSystemProviderName.
                sSource = "IXVEVO AdvisorUpdate";
                sEvent = ex.Message;
                try
                {
                    EventLog.WriteEntry(sSource, sEvent + blankSpace + ex.InnerException + blankSpace + ex.StackTrace, EventLogEntryType.Error);
                }
                catch (Exception)
                {
                }
            }
        }


        public static void AddLogRecord(Exception ex, string message)
        {
            // Write to the TRACEFILE
            if (Properties.Settings.Default.TraceOn)
            {
                try
                {
                    if (_xstl != null)
                    {
                        // The caller's message leads, followed by the inner exception and stack
                        // trace.
                        _xstl.Fail(message + blankSpace + ex.InnerException + blankSpace + ex.StackTrace);
                        _xstl.Flush();
                    }
                }
                catch (Exception)
                {
                }
            }

            // Write to the application event log
            if (Properties.Settings.Default.EventLoggingOn)
            {
                string sSource;

                sSource = "IXVEVO AdvisorUpdate";
                try
                {
                    // The caller's message leads the entry, under the fixed source name.
                    EventLog.WriteEntry(sSource, message + blankSpace + ex.Message + blankSpace + ex.InnerException + blankSpace + ex.StackTrace, EventLogEntryType.Error);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
