/*
 * Lists the outcomes an advisor message box can report, including None.
 */
namespace TotalCareSetup.Common.Utility
{
    public enum AdvisorMessageBoxResult
    {
        Cancel,
        No,
        None,
        OK,
        Yes
    }
}
