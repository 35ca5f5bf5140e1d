/*
 * Appends diagnostic text to the log file kept by the base class and turns stack frames into
 * readable method descriptions. Every AddLog overload ends in AddLog(string). The richer overloads
 * take a StackTrace, let GetStackMethods describe frame 0 and its caller at the requested
 * LevelDiagnosticInfo, drop descriptions by StackMethodInfo, and join the rest with
 * CreateLogFileData. The constructor opens the file before any write, and the base Dispose closes
 * it. GetAllStackMethodsTrace is static and never touches the file.
 */
#region Using Directives

using System;
using System.Text;
using System.Reflection;
using System.Diagnostics;

#endregion
namespace TotalCareSetup.Common.Utility
{
    #region CDiagnosticLog class

    /* This class provides the logging functionality to log exceptions, trace, debug, and general messages */
    public class CDiagnosticLog : CDiagnostic
    {
        #region constructors

        /// <summary>
        /// The file lives in the Temp folder under the given name and is opened for append, and the
        /// separator line with the local time marks where this instance's entries begin. A failed
        /// open is ignored here, and SaveDataToLogFile then skips writing while bInitLogFile is
        /// false.
        /// </summary>
        public CDiagnosticLog(string _name_log_file, long _max_log_file_lenght)
            : base(_name_log_file,_max_log_file_lenght)
        {
            this.InitLogFile();
            this.AddLog("---" + DateTime.Now + "---");
        }

        #endregion

        /// <summary>
        /// GetStringMethodInfo returns -1 without filling anything when frame 0's method has no
        /// declaring type. With fewer than two frames only _current_method is filled; otherwise
        /// frame 1, the caller, fills _calling_method at the same detail level.
        /// </summary>
        private int GetStackMethods(StackTrace _obj_st, LevelDiagnosticInfo _obj_ldi,
                                                ref string _current_method, ref string _calling_method)
        {
            int call_stack = 0;
            
            //get current info
            call_stack = this.GetStringMethodInfo(_obj_st, call_stack, _obj_ldi, ref _current_method);
            if (call_stack == -1 || _obj_st.FrameCount<2)
            {
                return call_stack;
            }            
            
            //get calling info
            if (call_stack == 0)
            {
                this.GetStringMethodInfo(_obj_st, ++call_stack, _obj_ldi, ref _calling_method);
            }
            else //call_stack != 0
            {
                this.GetStringMethodInfo(_obj_st, --call_stack, _obj_ldi, ref _calling_method);
            }
            return call_stack;
        }

        public static string GetAllStackMethodsTrace(Exception e)
        {
            StackTrace trace;
            if (e == null)
            {
                trace = new StackTrace(true);
            }
            else
            {
                trace = new StackTrace(e, true);
            }

            string newline = System.Environment.NewLine;

            StringBuilder objStringBuilder = new StringBuilder(255);

            for (int i = 0; i < trace.FrameCount; i++)
            {
                StackFrame sf = trace.GetFrame(i);
                objStringBuilder.Append("   at ");

                MethodBase method = sf.GetMethod();
                Type declaringType = method.DeclaringType;
                // A method without a declaring type prints by name alone, and a type outside any
                // namespace prints without the namespace and its dot.
                if (declaringType != null)
                {
                    string strNameSpac = declaringType.Namespace;
                    if (strNameSpac != null)
                    {
                        objStringBuilder.Append(strNameSpac);
                        if (objStringBuilder != null)
                        {
                            objStringBuilder.Append(".");
                        }
                    }

                    objStringBuilder.Append(declaringType.Name);
                    objStringBuilder.Append(".");
                }
                objStringBuilder.Append(method.Name);
                objStringBuilder.Append("(");

                ParameterInfo[] parameters = method.GetParameters();
                for (int j = 0; j < parameters.Length; j++)
                {
                    string nameType = "<UnknownType>";
                    if (parameters[j].ParameterType != null)
                    {
                        nameType = parameters[j].ParameterType.Name;
                    }

                    objStringBuilder.Append((j != 0 ? ", " : "") + nameType + " " + parameters[j].Name);
                }

                objStringBuilder.Append(")");
                // An IL offset of -1 means unknown and suppresses file details. The full path is
                // kept here, whereas GetStringMethodInfo keeps only the file name.
                if (sf.GetILOffset() != -1)
                {
                    string strFileNam = sf.GetFileName();
                    if (strFileNam != null)
                    {
                        objStringBuilder.Append(" in " + strFileNam + ":line " + sf.GetFileLineNumber());
                    }
                }
                if (i != trace.FrameCount - 1)
                    objStringBuilder.Append(newline);
            }

            return objStringBuilder.ToString();
        }

        #region Logging Methods
 
        /// <summary>
        /// The base method adds the newline and first replaces the file if it has grown past the
        /// size limit. It swallows every exception, so callers never learn of a failed write.
        /// </summary>
        public void AddLog(string _message)    
        {
            this.SaveDataToLogFile(_message);
        }

        /* This function add log message with additional information about class/method names 
         * This function must be called from current method */
        public void AddLog(Exception _obj_exception)
        {
            StackTrace objStackTrace; 
            // Without an exception the current stack is used and no title line is written.
            if (_obj_exception == null)
            {
                objStackTrace = new StackTrace(true);
            }
            else
            {
                objStackTrace = new StackTrace(_obj_exception, true);

            }
            AddLog(_obj_exception == null ? null : _obj_exception.Message, objStackTrace, LevelDiagnosticInfo.eAllMethodInfo);
        }

        /* This function add log message with additional information about class/method names 
         * This function must be called from current method */
        public void AddLog(string _message, StackTrace _obj_stack_trace)
        {
            this.AddLog(_message, _obj_stack_trace, LevelDiagnosticInfo.eAllMethodInfo);
        }
        /* This function add log message with additional information about class/method/param names 
         * This function must be called from current method */
        public void AddLog(string _message, StackTrace _obj_stack_trace, LevelDiagnosticInfo _obj_ldi)
        {
            this.AddLog(_message, _obj_stack_trace, _obj_ldi, StackMethodInfo.eBothMethods);
        }

        /*This function add log message with additional information about class/method names 
        * This function must be called from current method */
        public void AddLog(string _message, StackTrace _obj_st, LevelDiagnosticInfo _obj_ldi, StackMethodInfo _obj_sfi)
        {
            string current_method_info = null;
            string calling_method_info = null;
            
            this.GetStackMethods(_obj_st, _obj_ldi, ref current_method_info, ref calling_method_info);

            // Any value outside the three named cases clears both descriptions, leaving only the
            // title.
            switch (_obj_sfi)
            {
                case StackMethodInfo.eBothMethods:
                    break;
                case StackMethodInfo.eCurrentMethod:
                    calling_method_info = null;
                    break;
                case StackMethodInfo.eCallingMethod:
                    current_method_info = null;
                    break;
                default:
                    current_method_info = null;
                    calling_method_info = null;
                    break;
            }
         
            this.AddLog(this.CreateLogFileData(_message, current_method_info, calling_method_info));
        }

        /* This function concat strings in the same manner */
        private string CreateLogFileData(string _title_of_message, string _current_method_info, string _calling_method_info)
        {
            // Each non-null part becomes one line, and adding to the null start acts as adding to
            // an empty string. Title 'Disk full' with only a current description gives 'Title :
            // Disk full' plus that description, each followed by a newline. Three nulls give null,
            // which the base turns into a bare newline.
            string ret_string = null;

            if (_title_of_message != null)
            {
                ret_string += "Title : " + _title_of_message;
                ret_string += System.Environment.NewLine;
            }

            if (_current_method_info != null)
            {
                ret_string += _current_method_info;
                ret_string += System.Environment.NewLine;
            }

            if (_calling_method_info != null)
            {
                ret_string += _calling_method_info;
                ret_string += System.Environment.NewLine;
            }
            return ret_string;
        }

        #endregion
    }

    #endregion
}
