/*
 * Lists the button sets an advisor message box can offer.
 */
namespace TotalCareSetup.Common.Utility
{
    public enum AdvisorMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }
}
