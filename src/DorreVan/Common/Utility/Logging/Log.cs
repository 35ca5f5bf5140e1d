using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using System.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging.Filters;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;

namespace DorreVan.Common.Utility.Logging
{
    /// <summary>
    /// Utility class to perform Error, Debug, Info and Fatal level logging using
    /// the logging framework.
    /// The framework uses the Config files for logging to perform the 
    /// respective loggings based on the configuration.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Returns the exception mapping that is configured in the Application config file
        /// Each row will have the following fields
        /// Type, Exception policy for that Type
        /// Each policy should be configured in the Exception Handling Application Blocks 
        /// in the Config file with the respective Handling Actions for the the Exception 
        /// handling
        /// </summary>
        private static DataTable Mapping
        {
            get
            {
                return (DataTable)ConfigurationManager.GetSection("ExceptionMapping");
            }
        }

        /// <summary>
        /// Returns all the list of Types for which logging is done, Will
        /// return null if all classes are set to log
        /// </summary>
        private static List<string> LogEnabled
        {
            get
            {
                return (List<string>)ConfigurationManager.GetSection("LogMappings");
            }
        }

        /// <summary>
        /// Cached dictionary of type 'full type name' and its corresponding logging status
        /// avoid unnecessary Dictionary lookup
        /// </summary>
        private static Dictionary<string, bool> _cacheLog;

        /// <summary>
        /// Cached dictionary of type 'full type name' and its corresponding exception policy
        /// avoid unnecessary Dictionary lookup
        /// </summary>
        private static Dictionary<string, string> _cacheException;

        /// <summary>
        /// Default Exception policy, also retrieved from config file
        /// </summary>
        private static string _DefaultPolicy = "Log Only Policy";

        /// <summary>
        /// Default logging status if the Log 'inclusion list' is not set separately in the config file
        /// </summary>
        private static bool _DefaultLogStatus = true;

        /// <summary>
        /// Default Exception policy, also retrieved from config file
        /// </summary>
        public static string DefaultPolicy
        {
            get
            {
                if(!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultExceptionPolicy"]))
                {
                    return ConfigurationManager.AppSettings["DefaultExceptionPolicy"];
                }
                return _DefaultPolicy;
            }
            set { _DefaultPolicy = value; }
        }

        /// <summary>
        /// Default logging status if the Log 'inclusion list' is not set separately in the config file
        /// </summary>
        public static bool DefaultLogStatus
        {
            get
            {
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultLogStatus"]))
                {
                    return Convert.ToBoolean(ConfigurationManager.AppSettings["DefaultLogStatus"]);
                }
                return _DefaultLogStatus;
            }
            set { _DefaultLogStatus = value; }
        }

        /// <summary>
        /// get or set the log priority filter in the config file
        /// </summary>
        public static int LogPriority
        {
            get { return Logger.GetFilter<PriorityFilter>().MinimumPriority; }
            set { Logger.GetFilter<PriorityFilter>().MinimumPriority = value; }
        }

        #region static constructor

        static Log()
        {
            _isDebug = Logger.GetFilter<CategoryFilter>().ShouldLog("DEBUG");
            _isInfo = Logger.GetFilter<CategoryFilter>().ShouldLog("INFO");
            _isError = Logger.GetFilter<CategoryFilter>().ShouldLog("ERROR");
            _isFatal = Logger.GetFilter<CategoryFilter>().ShouldLog("FATAL");

            //For cache
            _cacheLog = new Dictionary<string, bool>();
            _cacheException = new Dictionary<string, string>();
        }
        #endregion

        #region Level info
        private static bool _isDebug;
        private static bool _isInfo;
        private static bool _isError;
        private static bool _isFatal;
        /// <summary>
        /// Debug logging will be enabled or not
        /// </summary>
        public static bool IsDebugEnabled
        {
            get { return _isDebug; }
        }
        /// <summary>
        /// Info logging will be enabled or not
        /// </summary>
        public static bool IsInfoEnabled
        {
            get { return _isInfo; }
        }
        /// <summary>
        /// Error logging will be enabled or not
        /// </summary>
        public static bool IsErrorEnabled
        {
            get { return _isError; }
        }
        /// <summary>
        /// Fatal logging will be enabled or not
        /// </summary>
        public static bool IsFatalEnabled
        {
            get { return _isFatal; }
        }
        #endregion

        #region Logging with default level
        /// <summary>
        /// log message with DEBUG Level
        /// </summary>
        /// <param name="message"></param>
        public static void Debug(object message)
        {
            if (_isDebug)
            {
                Logger.Write(message, "DEBUG", 1, 100, System.Diagnostics.TraceEventType.Verbose);
            }
        }

        /// <summary>
        /// log message with INFO Level
        /// </summary>
        /// <param name="message"></param>
        public static void Info(object message)
        {
            if (_isInfo)
            {
                Logger.Write(message, "INFO", 2, 200, System.Diagnostics.TraceEventType.Information);
            }
        }

        /// <summary>
        /// log message with ERROR Level
        /// </summary>
        /// <param name="message"></param>
        public static void Error(object message)
        {
            if (_isError)
            {
                Logger.Write(message, "ERROR", 3, 300, System.Diagnostics.TraceEventType.Error);
            }
        }

        /// <summary>
        /// log message with FATAL Level
        /// </summary>
        /// <param name="message"></param>
        public static void Fatal(object message)
        {
            if (_isFatal)
            {
                Logger.Write(message, "FATAL", 4, 400, System.Diagnostics.TraceEventType.Critical);
            }
        }
        #endregion

        #region Logging by Type

        public static void Debug(object message, Type currtype)
        {
            bool log = CheckLogEnabledForType(currtype);
            if (log)
            {
                Debug(message);
            }
        }

        public static void Info(object message, Type currtype)
        {
            bool log = CheckLogEnabledForType(currtype);
            if (log)
            {
                Info(message);
            }
        }

        public static void Error(object message, Type currtype)
        {
            bool log = CheckLogEnabledForType(currtype);
            if (log)
            {
                Error(message);
            }
        }

        public static void Fatal(object message, Type currtype)
        {
            bool log = CheckLogEnabledForType(currtype);
            if (log)
            {
                Fatal(message);
            }
        }
        #endregion

        #region Exception handling
        /// <summary>
        /// Handle an Exception with the given exception policy
        /// 
        /// It is up to the EnterpriseLibrary to act on Specific Exception
        /// types as per the configuration in the Exception Policy.
        /// i.e Eventlog, File Log, Email, Rethrow or None
        /// </summary>
        /// <param name="ex">The exception thrown by the program</param>
        /// <param name="policy">The Policy to be used for handling the exception</param>
        public static bool HandleException(Exception ex, string policy)
        {
            return ExceptionPolicy.HandleException(ex, policy);
        }

        /// <summary>
        /// Handle an Exception at the Type level
        /// The Application config file containg the 'ExceptionMapping' section 
        /// is used to find out the exception policy for the givne Type
        /// 
        /// Once that is done, it is up to the EnterpriseLibrary to act on Specific Exception
        /// types as per the configuration in the Exception Policy.
        /// i.e Eventlog, File Log, Email, Rethrow or None
        /// </summary>
        /// <param name="ex">The exception thrown by the program</param>
        /// <param name="t">Current Type</param>
        public static bool HandleException(Exception ex, Type t)
        {
            string policy = GetPolicyForType(t);
            return ExceptionPolicy.HandleException(ex, policy);
        }
        
        /// <summary>
        /// Configuration data layer for exception, to be used by Business methods
        /// Finds the policy for the given type from the Application Config file
        /// for exception Mapping
        /// 
        /// For example:
        /// if the Mapping has the following:
        /// 'MyNameSpace.MyMapping', 'MyPolicy'
        /// 
        /// For a call GetPolicyForType with Type Class 'MyNameSpace.MyMapping.MyClass'
        /// returns 'MyPolicy'
        /// </summary>
        /// <param name="t">The type for which to do the exception policy resolution</param>
        /// <returns>The exception policy configured in the Config file </returns>
        private static string GetPolicyForType(Type t)
        {
            // The cache is shared by every thread: one at a time looks it up and fills it.
            lock (_cacheException)
            {
                if (_cacheException.ContainsKey(t.FullName))
                {
                    return _cacheException[t.FullName];
                }

                if (Mapping == null || Mapping.Rows.Count == 0)
                {
                    _cacheException.Add(t.FullName, DefaultPolicy);
                    return DefaultPolicy;
                }

                string fulltypename = t.FullName;
                string[] tokens = fulltypename.Split(new char[] { '.' });

                string policy = null;
                for (int i = 0; i < tokens.Length; i++)
                {
                    string cname = string.Join(".", tokens, 0, tokens.Length - i);
                    if (cname != "")
                    {
                        DataRow row = Mapping.Rows.Find(cname);
                        if (row != null)
                        {
                            policy = row["policy"].ToString();
                            _cacheException.Add(t.FullName, policy);
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(policy))
                {
                    Log.Info("Policy matched for Type:" + fulltypename + " is :" + policy);
                    return policy;
                }

                Log.Info("No policy is matched for Type:" + fulltypename + ", returning default policy:" + DefaultPolicy);
                // A mapped but empty policy is already cached: the default takes its place
                _cacheException[t.FullName] = DefaultPolicy; 

                return DefaultPolicy;
            }
        }

        #endregion

        #region Domain Specific methods
        /// <summary>
        /// Configuration data layer for logging, to be used by Business methods
        /// Finds the logging info for the given type from the Application Config file
        /// for enabled/disabled for logging
        /// 
        /// For example:
        /// if the LogEnabled has the following item: MyNameSpace.MyMapping
        /// 
        /// For a call CheckLogEnabledForType with Type Class 'MyNameSpace.MyMapping.MyClass'
        /// returns true
        /// </summary>
        /// <param name="t">The type for which to find whether logging is enabled or not</param>
        /// <returns>If logging is enabled or not</returns>
        private static bool CheckLogEnabledForType(Type t)
        {
            // The cache is shared by every thread: one at a time looks it up and fills it.
            lock (_cacheLog)
            {
                if (_cacheLog.ContainsKey(t.FullName))
                {
                    return _cacheLog[t.FullName];
                }

                if (LogEnabled == null || LogEnabled.Count == 0)
                {
                    //no mapping, use the default status
                    Log.Info("No mapping specified in Application config file(LogMappings->LogEnabled), ");
                    _cacheLog.Add(t.FullName, DefaultLogStatus);
                    return DefaultLogStatus;
                }

                string fulltypename = t.FullName;
                string[] tokens = fulltypename.Split(new char[] { '.' });

                bool foundmatch = false;
                for (int i = 0; i < tokens.Length; i++)
                {
                    string cname = string.Join(".", tokens, 0, tokens.Length - i);
                    if (cname != "" && LogEnabled.Contains(cname))
                    {
                        foundmatch = true;
                        _cacheLog.Add(t.FullName, true);
                        break;
                    }
                }

                if (foundmatch)
                {
                    Log.Info("For Type " + t.FullName + ", Found item in application's Log inclusion list(LogMappings->LogEnabled)");
                    return true;
                }

                Log.Info("For Type " + t.FullName + ", Could not find the item in appliction's inclusion list(LogMappings->LogEnabled), returning default:" + DefaultLogStatus);
                _cacheLog.Add(t.FullName, false); 
                return false;
            }
        }

        #endregion
    }
}
