/*
 * Codes a check returns; ValidationManager treats only NoErrors as a pass.
 */
namespace TotalCareSetup.Common.Utility
{
    public enum HPValidationErrorCode { Empty, InvalidFormat, MatchDefault, NotNumeric, InvalidCharacter, ContainsSpace, NoErrors, NoMatch, MaxLength, NoSpecialChar };
}
