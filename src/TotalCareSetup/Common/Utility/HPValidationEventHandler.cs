/*
 * Handler signature that ValidationManager raises with a sender and the field's stored result.
 */
namespace TotalCareSetup.Common.Utility
{
    public delegate void HPValidationEventHandler(object sender, HPValidationResult result);
}
