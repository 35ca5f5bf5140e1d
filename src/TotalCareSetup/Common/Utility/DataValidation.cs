/*
 * Checks form input field by field and returns an HPValidationErrorCode for each field. Each
 * Validate method applies its rules in a fixed order and reports the first that fails, so the
 * order decides the code. An empty value is Empty even if it equals the default, and ValidateEmail
 * reports a forbidden character before an overlong length. Length limits come from the caller, and
 * MAX_TEXT_LEN stands in when a text or phone limit is 0.
 */
#region Using Directives

using System;
using System.Text.RegularExpressions;

#endregion

namespace TotalCareSetup.Common.Utility
{
    #region DataValidation class

    /*
     * This class will be used to validate the input from the Form where the user 
     * will fill out his/her information */
    public class DataValidation
    {
        /// <summary>
        /// Public and writable, so a change here alters the default limit of every later
        /// ValidateText and ValidatePhoneNumber call.
        /// </summary>
        public static int MAX_TEXT_LEN = 20;

        public static Regex PhoneNumberRegex = new Regex("[.()-:xX+//\0-9]*");
         
        /// <summary>
        /// The exact length a product key must have, not just an upper bound.
        /// </summary>
        public static int PRODKEY_MAX = 5;

        public static bool ValidateEmail(string str)
        {
            string[] split = str.Split('@');
            if (split.Length == 2)
            {
                split = split[1].Split('.');
                return (split.Length >= 2);
            }
            return false;
        }

        // Expanded version of the above
        // Actually keeping the old one for whatever legacy reasons.

        private static bool IsValidEmail(string EmailString)
        {
            string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                                    @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                                    @".)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$";

            Regex re = new Regex(strRegex);
            if (re.IsMatch(EmailString))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #region Validation Calls

        public static HPValidationErrorCode ValidateEmail(string str, string defaultValue, int len)
        {
            if (String.IsNullOrEmpty(str)) return HPValidationErrorCode.Empty;
            if (str.Equals(defaultValue)) return HPValidationErrorCode.MatchDefault;

            if (str.Contains(" ") == true) return HPValidationErrorCode.ContainsSpace;

            if (ContainsSpecialChar(str) == true) return HPValidationErrorCode.InvalidCharacter;

            if (str.Length > len) return HPValidationErrorCode.MaxLength;


            if (IsValidEmail(str) == false)
                return HPValidationErrorCode.InvalidFormat;
            else
                return HPValidationErrorCode.NoErrors;
        }

        /// <summary>
        /// A len of 0 keeps the 20-character default. With len 0 a 25-character name gives
        /// MaxLength, while with len 30 it passes on to the character check.
        /// </summary>
        public static HPValidationErrorCode ValidateText(string str, string defaultValue, int len)
        {
            int maxlen = MAX_TEXT_LEN; // no more than 20 characters

            if (len != 0)
                maxlen = len;

            if (String.IsNullOrEmpty(str)) return HPValidationErrorCode.Empty;

            if (str.Equals(defaultValue)) return HPValidationErrorCode.MatchDefault;

            if (str.Length > maxlen) return HPValidationErrorCode.MaxLength;

            if (ContainsXMLChars(str) == true) return HPValidationErrorCode.InvalidFormat;

            if (str.Length == 0) return HPValidationErrorCode.Empty;

            return HPValidationErrorCode.NoErrors;

        }

        /// <summary>
        /// Rejects angle brackets, both slashes, '^' and both quote marks. The string must not be
        /// null, since the loop reads it directly.
        /// </summary>
        public static bool ContainsXMLChars(string str)
        {
            foreach (char c in str)
            {
                if (c.Equals('>') ||
                c.Equals('<') ||
                c.Equals('/') ||
                c.Equals('\\') ||
                c.Equals('^') ||
                c.Equals('\"') ||
                c.Equals('\''))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Spaces are reported before length, then each character must be a digit or one of the
        /// listed symbols. '(555)123-4567x89' has 16 characters and passes with len 0.
        /// char.IsNumber also accepts non-ASCII number characters.
        /// </summary>
        public static HPValidationErrorCode ValidatePhoneNumber(string number, string defaultValue, int len)
        {
            int maxlen = MAX_TEXT_LEN; // no more than 20 characters

            if (len != 0)
                maxlen = len;

            if (String.IsNullOrEmpty(number)) return HPValidationErrorCode.Empty;
            
            if (number.Equals(defaultValue)) return HPValidationErrorCode.MatchDefault;
            
            if (number.Contains(" ")) return HPValidationErrorCode.ContainsSpace;

            if (number.Length > maxlen) return HPValidationErrorCode.MaxLength;

            foreach (char c in number)
            {
                if(
                    ! (char.IsNumber(c) ||
                    c.Equals('.') ||
                    c.Equals('(') ||
                    c.Equals(')') ||
                    c.Equals('-') ||
                    c.Equals(';') ||
                    c.Equals('x') ||
                    c.Equals('X') ||
                    c.Equals('+') ||
                    c.Equals('/') ||
                    c.Equals('\\')
                    )
                    )
                {
                    return HPValidationErrorCode.InvalidFormat;
                }
            }

            return HPValidationErrorCode.NoErrors;
        }

        /// <summary>
        /// Unlike ValidatePhoneNumber, len is used as given, so len 0 turns every non-empty value
        /// into MaxLength, and length is checked before spaces. Only digits and '(', ')', '-', '+'
        /// pass.
        /// </summary>
        public static HPValidationErrorCode ValidatePhoneAreaCode(string number, string defaultValue, int len)
        {           

            if (String.IsNullOrEmpty(number)) return HPValidationErrorCode.Empty;
            
            if (number.Equals(defaultValue)) return HPValidationErrorCode.MatchDefault;
                        

            if (number.Length > len) return HPValidationErrorCode.MaxLength;

            if (number.Contains(" ")) return HPValidationErrorCode.ContainsSpace;

            foreach (char c in number)
            {
                if (!(char.IsNumber(c) ||
                    c.Equals('(') ||
                    c.Equals(')') ||
                    c.Equals('-') ||
                    c.Equals('+')
                    )
                    )
                {
                    return HPValidationErrorCode.InvalidFormat;
                }
            }

            return HPValidationErrorCode.NoErrors;
        }

        public static HPValidationErrorCode ValidateConfirm(string email, string conf)
        {
            if (String.IsNullOrEmpty(email)) return HPValidationErrorCode.Empty;
            if (String.IsNullOrEmpty(conf)) return HPValidationErrorCode.Empty;

            string email_l = email.ToLower();
            string confirm_l = conf.ToLower();

            if (email_l.Equals(confirm_l)) return HPValidationErrorCode.NoErrors;

            return HPValidationErrorCode.NoMatch;            
        }

        /// <summary>
        /// There is no default-value check here. A forbidden character yields NoSpecialChar, while
        /// hyphens and spaces pass, so '12345-6789' is accepted when len is at least 10.
        /// </summary>
        public static HPValidationErrorCode ValidateZipPostal(string zipcode, int len)
        {
            if (String.IsNullOrEmpty(zipcode)) return HPValidationErrorCode.Empty;

            if (zipcode.Length > len) return HPValidationErrorCode.MaxLength;
  
            if (ContainsSpecialChar(zipcode) == true) return HPValidationErrorCode.NoSpecialChar;

            return HPValidationErrorCode.NoErrors;

        }

        /// <summary>
        /// A wrong length is reported as InvalidCharacter, the same code as a bad character.
        /// char.IsLetterOrDigit also accepts non-Latin letters.
        /// </summary>
        public static HPValidationErrorCode ValidateProductKey(string key)
        {
            if (String.IsNullOrEmpty(key)) return HPValidationErrorCode.Empty;

            if (key.Length != PRODKEY_MAX) return HPValidationErrorCode.InvalidCharacter;

            foreach (char c in key)
            {
                if (!char.IsLetterOrDigit(c)) return HPValidationErrorCode.InvalidCharacter;
            }

            return HPValidationErrorCode.NoErrors;
        }

        public static HPValidationErrorCode ValidateNullObject(object o)
        {
            if (o == null) return HPValidationErrorCode.Empty;

            return HPValidationErrorCode.NoErrors;
        }

        /// <summary>
        /// Null or empty gives false, and signs or decimal points fail, so '-5' and '1.5' are not
        /// numeric while '007' is.
        /// </summary>
        public static bool IsNumeric(string txtField)
        {
            if (String.IsNullOrEmpty(txtField))
                return false;

            foreach (char c in txtField)
            {
                if (!char.IsNumber(c))
                    return false;
            }

            return true;

        }

               
                
        #endregion

        // Checks for special characters.
        #region utility functions
        public static bool ContainsSpecialChar(string str)
        {
            // Stops at the first forbidden character. '.', '-', '_', '@' and space are outside the
            // set, so ZIP codes with hyphens and e-mail addresses get past it.
            foreach (char c in str)
            {
                if (c.Equals('~') ||
                c.Equals('`') ||
                c.Equals('!') ||
                c.Equals('#') ||
                c.Equals('$') ||
                c.Equals('%') ||
                c.Equals('^') ||
                c.Equals('&') ||
                c.Equals('*') ||
                c.Equals('(') ||
                c.Equals(')') ||
                c.Equals('+') ||
                c.Equals('=') ||
                c.Equals('[') ||
                c.Equals(']') ||
                c.Equals(']') ||
                c.Equals('{') ||
                c.Equals('}') ||
                c.Equals('|') ||
                c.Equals('\\') ||
                c.Equals(';') ||
                c.Equals(':') ||
                c.Equals('"') ||
                c.Equals('\'') ||
                c.Equals('<') ||
                c.Equals('>') ||
                c.Equals(',') ||
                c.Equals('?') ||
                c.Equals('/'))
                {
                    return true;
                }


            }
            return false;
        }


        #endregion


    }

    #endregion
}
