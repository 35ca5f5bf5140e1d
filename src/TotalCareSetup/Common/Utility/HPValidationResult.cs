/*
 * Carries the outcome of one validation as event data: a pass/fail flag, a message, the field's
 * default value and an error code, each freely readable and writable.
 */
#region Using Directives

using System;

#endregion

namespace TotalCareSetup.Common.Utility
{
    #region HPValidation class

    /* This class will be used to hold the results of a DataValidation call */
    public class HPValidationResult : EventArgs
    {
        // Private members of the class 
        bool _Result;
        string _Message;
        string _DefaultValue;
        HPValidationErrorCode _ErrorCode;

        public bool Result
        {
            get { return _Result; }
            set { _Result = value; }
        }
        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }
        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }

        public HPValidationErrorCode ErrorCode
        {
            get { return _ErrorCode; }
            set { _ErrorCode = value; }
        }

        /// <summary>
        /// Neither constructor sets ErrorCode, so it holds the enum's zero value until assigned.
        /// DefaultValue stays null with this two-argument form.
        /// </summary>
        public HPValidationResult(bool value, string msg)
        {
            _Result = value;
            _Message = msg;
        }

        public HPValidationResult(bool value, string defaultValue, string msg)
        {
            _Result = value;
            _Message = msg;
            _DefaultValue = defaultValue;
        }
        
    }

    #endregion

}
