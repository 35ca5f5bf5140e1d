/*
 * Keeps one validation result per named input field, optional named groups of fields, and a
 * handler chain per field. Fields are registered first, with a default value and a message, and
 * their result starts out failing. Subscribe then attaches handlers. Each Validate method, or
 * Invoke, stores a pass flag, and usually an error code, on the field's result object and hands
 * that same object to the field's handlers. IsValid and IsGroupValid only read those stored flags,
 * so they reflect the most recent check of each field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TotalCareSetup.Common.Utility
{
    public class ValidationManager
    {
        /// <summary>
        /// Maps each registered name to its result object. Every check overwrites Result, and every
        /// check except ValidateNumeric and Invoke also overwrites ErrorCode.
        /// </summary>
        Dictionary<string, HPValidationResult> _Manager;
        /// <summary>
        /// Holds the handler chain for each registered name. It must keep the same keys as
        /// _Manager, because the check methods test this dictionary and then index _Manager.
        /// </summary>
        Dictionary<string, HPValidationEventHandler> _HandlerManager;
        /// <summary>
        /// Maps a group name to the registered names filed under it, in the order they were
        /// registered.
        /// </summary>
        Dictionary<string, List<String>> _Group;
        event HPValidationEventHandler eventHandler;

        /// <summary>
        /// Replacing any of these dictionaries through the setters must keep Manager and
        /// HandlerManager keyed alike and keep every group member present in Manager, or the
        /// indexers below throw KeyNotFoundException.
        /// </summary>
        public Dictionary<string, List<String>> Group
        {
            get { return _Group; }
            set { _Group = value; }
        }

        public Dictionary<string, HPValidationEventHandler> HandlerManager
        {
            get { return _HandlerManager; }
            set { _HandlerManager = value; }
        }

        public Dictionary<string, HPValidationResult> Manager
        {
            get { return _Manager; }
            set { _Manager = value; }
        }

        public ValidationManager()
        {
            _Manager = new Dictionary<string, HPValidationResult>();
            _HandlerManager = new Dictionary<string, HPValidationEventHandler>();
            _Group = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Adds a field whose result starts as not valid. A name that is already registered returns
        /// false and leaves the existing entry and its handlers untouched.
        /// </summary>
        public bool Register(string name, string defaultValue, string msg)
        {
            if (Manager.ContainsKey(name))
            {
                return false;
            }

            Manager.Add(name, new HPValidationResult(false, defaultValue, msg));
            HandlerManager.Add(name, eventHandler);
            return true;
        }

        /// <summary>
        /// Registers the field and files it under groupName, creating the group's list on first
        /// use. For example, registering email and then phone under contact gives Group[contact] =
        /// [email, phone]. A duplicate name returns false before anything is added, including group
        /// membership.
        /// </summary>
        public bool Register(string groupName, string name, string defaultValue, string msg)
        {
            if (Manager.ContainsKey(name))
            {
                return false;
            }

            Manager.Add(name, new HPValidationResult(false, defaultValue, msg));
            HandlerManager.Add(name, eventHandler);

            if (Group.ContainsKey(groupName))
            {
                if (Group[groupName].Contains(name))
                    return false;

                Group[groupName].Add(name);
            }
            else
            {
                List<string> v = new List<string>();
                v.Add(name);
                Group.Add(groupName, v);
            }
            return true;
        }

        public bool IsValid(string target)
        {
            // Unregistered names count as not valid instead of throwing.
            if (Manager.ContainsKey(target) == false)
            {
                return false;
            }

            return Manager[target].Result;
        }

        /// <summary>
        /// Returns true only if every member's last stored Result is true. With email true and
        /// phone false in contact, the loop stops at phone and returns false. An unknown group also
        /// returns false.
        /// </summary>
        public bool IsGroupValid(string groupName)
        {
            if (Group.ContainsKey(groupName) == false)
            {
                return false;
            }

            foreach (string n in Group[groupName])
            {
                // Manager is indexed directly here, so a member missing from Manager throws
                // instead of failing the check.
                if (!Manager[n].Result)
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Adapts a standard EventHandler&lt;HPValidationResult&gt; to the field's
        /// HPValidationEventHandler chain through its Invoke method. Repeated calls append, so a
        /// handler subscribed twice runs twice. Returns false for an unregistered target.
        /// </summary>
        public bool Subscribe(EventHandler<HPValidationResult> handler, string target)
        {
            if (HandlerManager.ContainsKey(target) == false)
            {
                return false;
            }

            _HandlerManager[target] += handler.Invoke;

            return true;
        }

        /// <summary>
        /// Sets a field's pass flag directly, without running a check or touching ErrorCode, and
        /// then notifies its handlers. Unknown targets are ignored.
        /// </summary>
        public void Invoke(string sender, string target, bool value)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                Manager[target].Result = value;

                if (_HandlerManager[target] != null)
                {
                    // Handlers receive the stored result object itself, so any change they make to
                    // it stays in Manager.
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }
            }
        }

        /// <summary>
        /// Checks email against the target's registered default value and the length limit len.
        /// Result is true only when the returned code is NoErrors, and the code is kept so handlers
        /// can read why a check failed.
        /// </summary>
        public void ValidateEmail(string sender, string target, string email, int len)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidateEmail(email, Manager[target].DefaultValue, len);

                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }
            }
        }

        /// <summary>
        /// Passes the confirmation entry first and the original entry second to ValidateConfirm.
        /// </summary>
        public void ValidateConfEmail(string sender, string target, string email, string confemail, int len)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidateConfirm(confemail, email);


                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }
            }
        }

        /// <summary>
        /// Runs ValidateNullObject on obj and stores the code and pass flag the same way as the
        /// other checks.
        /// </summary>
        public void ValidateContactByEmail(string sender, string target, object obj)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidateNullObject(obj);

                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }
            }
        }


        /// <summary>
        /// Stores only the numeric pass flag. ErrorCode keeps whatever the previous check on this
        /// field left, so handlers should read Result after this check.
        /// </summary>
        public void ValidateNumeric(string sender, string target, string value)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                bool result = DataValidation.IsNumeric(value);

                Manager[target].Result = result;

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }
            }
        }

        /// <summary>
        /// Phone numbers are checked against the registered default value and len.
        /// </summary>
        public void ValidatePhoneNumber(string sender, string target, string value, int len)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidatePhoneNumber(value, Manager[target].DefaultValue, len);

                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }
            }
        }

		/// <summary>
		/// Area codes also get the registered default value and len.
		/// </summary>
		public void ValidatePhoneAreaCode(string sender, string target, string value, int len)
		{
			if (_HandlerManager.ContainsKey(target) == true)
			{
				HPValidationErrorCode code = DataValidation.ValidatePhoneAreaCode(value, Manager[target].DefaultValue, len);

				Manager[target].ErrorCode = code;
				Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

				if (_HandlerManager[target] != null)
				{
					_HandlerManager[target].Invoke(sender, Manager[target]);
				}
			}
		}


        /// <summary>
        /// Free text is checked against the registered default value and the Length limit.
        /// </summary>
        public void ValidateGenericText(string sender, string target, string value, int Length)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidateText(value, Manager[target].DefaultValue, Length);

                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }

            }
        }

        /// <summary>
        /// Unlike the phone, email and text checks, the zip check gets no default value, only len.
        /// </summary>
        public void ValidateZipPostalCode(string sender, string target, string value, int len)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidateZipPostal(value, len);

                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }

            }
        }


        /// <summary>
        /// Checks the product key and raises the handlers with the string sender.
        /// </summary>
        public void ValidateProductKey(string sender, string target, string value)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidateProductKey(value);

                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(sender, Manager[target]);
                }

            }
        }

        /// <summary>
        /// Runs the same check as the overload above, but handlers receive senderobj as the sender
        /// instead of the string.
        /// </summary>
        public void ValidateProductKey(string sender, object senderobj, string target, string value)
        {
            if (_HandlerManager.ContainsKey(target) == true)
            {
                HPValidationErrorCode code = DataValidation.ValidateProductKey(value);

                Manager[target].ErrorCode = code;
                Manager[target].Result = (code == HPValidationErrorCode.NoErrors ? true : false);

                if (_HandlerManager[target] != null)
                {
                    _HandlerManager[target].Invoke(senderobj, Manager[target]);
                }

            }
        }

    }
}
