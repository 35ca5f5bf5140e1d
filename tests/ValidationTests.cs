/*
 * Checks the DataValidation rules on sample inputs, each returning an error code, and a
 * ValidationManager that registers fields, optionally under a group, validates them by name,
 * notifies subscribers and reports field and group validity.
 */
using System.Collections.Generic;
using Xunit;

namespace TotalCareSetup.Common.Utility.Tests
{
    [Collection("Library")]
    public class DataValidationTests
    {
        [Fact]
        public void EmailRules()
        {
            // The second argument is a default the value must not equal, and an empty one skips
            // that check. The third is a maximum length: 16 characters against 10 gives MaxLength.
            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidateEmail("jane.doe@mail.example.com", "you@example.com", 50));
            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidateEmail("jane@example.museum", "", 50));
            Assert.Equal(HPValidationErrorCode.Empty, DataValidation.ValidateEmail("", "you@example.com", 50));
            Assert.Equal(HPValidationErrorCode.MatchDefault, DataValidation.ValidateEmail("you@example.com", "you@example.com", 50));
            Assert.Equal(HPValidationErrorCode.ContainsSpace, DataValidation.ValidateEmail("jane doe@example.com", "", 50));
            Assert.Equal(HPValidationErrorCode.InvalidCharacter, DataValidation.ValidateEmail("jane!@example.com", "", 50));
            Assert.Equal(HPValidationErrorCode.MaxLength, DataValidation.ValidateEmail("jane@example.com", "", 10));
            // A domain without a dot is InvalidFormat, and the one-argument overload gives the
            // same verdict as a bool.
            Assert.Equal(HPValidationErrorCode.InvalidFormat, DataValidation.ValidateEmail("jane@example", "", 50));
            Assert.True(DataValidation.ValidateEmail("jane@example.com"));
            Assert.False(DataValidation.ValidateEmail("jane@example"));
        }

        [Fact]
        public void TextAndPhoneRules()
        {
            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidateText("Jane", "First name", 0));
            // Even with 0 as the third argument, 21 characters fail with MaxLength while a short
            // name passes.
            Assert.Equal(HPValidationErrorCode.MaxLength, DataValidation.ValidateText(new string('a', 21), "", 0));
            Assert.Equal(HPValidationErrorCode.InvalidFormat, DataValidation.ValidateText("<Jane>", "", 0));

            // Digits with +, parentheses, a hyphen and an x extension pass; a space gives
            // ContainsSpace and letters give InvalidFormat.
            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidatePhoneNumber("+1(555)123-4567x8", "", 0));
            Assert.Equal(HPValidationErrorCode.ContainsSpace, DataValidation.ValidatePhoneNumber("555 1234", "", 0));
            Assert.Equal(HPValidationErrorCode.InvalidFormat, DataValidation.ValidatePhoneNumber("555-CALL", "", 0));

            // With a limit of 5, the five-character "(555)" passes and the six-character "(5555)"
            // fails.
            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidatePhoneAreaCode("(555)", "", 5));
            Assert.Equal(HPValidationErrorCode.MaxLength, DataValidation.ValidatePhoneAreaCode("(5555)", "", 5));
            Assert.Equal(HPValidationErrorCode.InvalidFormat, DataValidation.ValidatePhoneAreaCode("55.5", "", 5));
        }

        [Fact]
        public void ConfirmZipKeyAndNumberRules()
        {
            // Confirmation ignores case; a null second value is Empty.
            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidateConfirm("Jane@Example.com", "jane@example.com"));
            Assert.Equal(HPValidationErrorCode.NoMatch, DataValidation.ValidateConfirm("jane@example.com", "john@example.com"));
            Assert.Equal(HPValidationErrorCode.Empty, DataValidation.ValidateConfirm("jane@example.com", null));

            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidateZipPostal("SW1A 1AA", 8));
            Assert.Equal(HPValidationErrorCode.NoSpecialChar, DataValidation.ValidateZipPostal("12345#", 8));

            // Four characters and a hyphen both give InvalidCharacter; five letters and digits
            // pass.
            Assert.Equal(HPValidationErrorCode.NoErrors, DataValidation.ValidateProductKey("AB12C"));
            Assert.Equal(HPValidationErrorCode.InvalidCharacter, DataValidation.ValidateProductKey("AB12"));
            Assert.Equal(HPValidationErrorCode.InvalidCharacter, DataValidation.ValidateProductKey("AB-2C"));

            Assert.Equal(HPValidationErrorCode.Empty, DataValidation.ValidateNullObject(null));
            Assert.True(DataValidation.IsNumeric("0123"));
            Assert.False(DataValidation.IsNumeric("12a"));
        }
    }

    [Collection("Library")]
    public class ValidationManagerTests
    {
        [Fact]
        public void FieldsAndGroupsAreValidatedAndNotified()
        {
            ValidationManager manager = new ValidationManager();
            // A name already registered is refused, even under another group; the three-argument
            // form registers a field without a group.
            Assert.True(manager.Register("contact", "email", "you@example.com", "Enter your e-mail"));
            Assert.True(manager.Register("contact", "phone", "", "Enter your phone"));
            Assert.True(manager.Register("key", "", "Enter the key"));
            Assert.False(manager.Register("email", "", "again"));
            Assert.False(manager.Register("other", "phone", "", "again"));

            List<HPValidationResult> seen = new List<HPValidationResult>();
            Assert.True(manager.Subscribe((sender, result) => seen.Add(result), "email"));
            Assert.False(manager.Subscribe((sender, result) => seen.Add(result), "missing"));

            // The manager compares with the default given at registration, so this value is
            // MatchDefault, reaches the subscriber and marks the field invalid.
            manager.ValidateEmail("form", "email", "you@example.com", 50);
            Assert.Equal(HPValidationErrorCode.MatchDefault, seen[0].ErrorCode);
            Assert.False(manager.IsValid("email"));

            manager.ValidateEmail("form", "email", "jane@example.com", 50);
            // The phone field has no subscriber, so only the second email result is added, for a
            // count of 2.
            manager.ValidatePhoneNumber("form", "phone", "555-1234", 0);
            Assert.Equal(2, seen.Count);
            Assert.True(manager.IsValid("email"));
            Assert.True(manager.IsGroupValid("contact"));

            // Invoke sets a field's validity directly, and one invalid field makes its group
            // invalid; unknown names and groups read as invalid.
            manager.Invoke("form", "phone", false);
            Assert.False(manager.IsGroupValid("contact"));
            Assert.False(manager.IsGroupValid("missing"));
            Assert.False(manager.IsValid("missing"));
        }
    }
}
