#region Using directives

using System;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.IO;

#endregion

namespace TotalCareSetup.Common.Utility
{
    #region CDiagnostic class

    public abstract class CDiagnostic : IDisposable
    {
        #region fields
        string nameLogFile; // name of log file. Ex: trace.log
        string pathLogFile; // path of log file. Ex: c:\temp\trace.log
        FileStream objFStream; // file stream object
        StreamWriter objSWriter; // writer stream object
        bool bDisposed; // flag to know whether this class is disposed or not
        object thisLock; // object used to lock the resources in multithread condition
        long maxFileLenght; // max length of log file
        bool bInitLogFile; // flag to know whether log file writer is initialized or not
        #endregion

        #region constructor/destructor
        public CDiagnostic(string _name_log_file, long _max_log_file_lenght)
        {
            this.nameLogFile = _name_log_file;
            this.maxFileLenght = _max_log_file_lenght;
            this.pathLogFile = System.Environment.GetEnvironmentVariable("Temp") + "\\" + this.nameLogFile;
            this.bDisposed = false;
            this.thisLock = new Object();
        }

        public void Dispose()
        {/* Be careful about thread synchronization in this case */
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!bDisposed) // not disposed yet
            {
                if (disposing && this.objSWriter != null)
                {
                    this.objSWriter.Close();
                    this.objFStream.Close();
                }
            }
            bDisposed = true;
        }
        #endregion

        #region logging methods

        protected bool InitLogFile()
        {
            try
            {
                this.objFStream = new FileStream(this.pathLogFile,
                                                FileMode.Append, 
                                                FileAccess.Write,
                                                FileShare.ReadWrite);

                this.objSWriter = new StreamWriter(this.objFStream);
                this.bInitLogFile = true;
            }
            catch
            {
                return false;
            }
            return true;
        }

        protected void SaveDataToLogFile(string _message)
        {
            try
            {
                lock (this.thisLock)
                {
                    CheckLogFile();
                    if (this.bInitLogFile)
                    {
                        _message += System.Environment.NewLine;
                        this.objSWriter.Write(_message);
                        this.objSWriter.Flush();
                    }
                }
            }
            catch
            {}
        }
        /* Check Log File for file lenght before writing log, if necessary, File will be 
         * re-created */
        protected void CheckLogFile()
        {
            FileInfo info = new FileInfo(pathLogFile);
            if (info.Length > this.maxFileLenght)
            {
                try
                {
                    this.objSWriter.Close();
                    this.objSWriter = null;

                    this.objFStream.Close();
                    this.objFStream = null;

                    System.IO.File.Delete(pathLogFile);
                    InitLogFile();

                    this.objSWriter.WriteLine("---" + DateTime.Now + "---");
                    this.objSWriter.Flush();
                }
                catch
                {
                    // Re-open what a failed roll-over left closed, or stop writing to it
                    if (this.objSWriter == null)
                    {
                        this.bInitLogFile = InitLogFile();
                    }
                }

            }            
        }        

        /* This function is used to read the log information for each call. */
        protected int GetStringMethodInfo(StackTrace _obj_st, int _call_stack, 
                                                    LevelDiagnosticInfo _obj_ldi, ref string _ret_data)
        {
            int tempCallStack = 0;

            // get the current method name
            StackFrame frame = _obj_st.GetFrame(_call_stack);
            MethodBase method = frame.GetMethod();
          
            Type declaringType = method.DeclaringType;
            if (declaringType == null)
            {
                //It's a global function, meaning not in a class, don't handle this type
                return -1; //represents the start of a global function
            }

            StringBuilder objStringBuilder = new StringBuilder(255);
            objStringBuilder.Append(declaringType.Namespace);
            objStringBuilder.Append(".");
            objStringBuilder.Append(declaringType.Name);
            objStringBuilder.Append(".");
            objStringBuilder.Append(method.Name);
   
            //Add method param information
            if (_obj_ldi != LevelDiagnosticInfo.eSpaceClassMethod)
            {
                ParameterInfo[] parameters = method.GetParameters();
                string dpar = "( ";
                for (int i = 0; i < parameters.Length; i++)
                {
                    String nameType = "<UnknownType>";
                    if (parameters[i].ParameterType != null)
                    {
                        nameType = parameters[i].ParameterType.Name;
                    }
                    dpar += nameType + " " + parameters[i].Name;
                    
                    if (i + 1 < parameters.Length)
                    {
                        dpar += ", ";
                    }
                }
                dpar += " )";

                objStringBuilder.Append(dpar);
                objStringBuilder.Append("; ");

                //create information about the file & line where the messages is generated
                if (_obj_ldi != LevelDiagnosticInfo.eSpaceClassMethodParam)
                {
                    String fileName = frame.GetFileName();
                    if (_obj_ldi == LevelDiagnosticInfo.eAllMethodInfo || _obj_ldi == LevelDiagnosticInfo.eSpaceClassMethodParamFile)
                    {
                        if (null != fileName)
                        {
                            int index = fileName.LastIndexOf('\\') + 1;
                            fileName = fileName.Substring(index, fileName.Length - index);
                            objStringBuilder.Append(" in " + fileName + ":line "+frame.GetFileLineNumber());
                        }
                        else //there is no info about the file name
                        {
                            //we are in a method inside some external dll.
                            tempCallStack = _call_stack;
                        }
                    }
                }
            }
            _ret_data = objStringBuilder.ToString();
            return tempCallStack;
        }


        #endregion
    }

    #endregion
}
