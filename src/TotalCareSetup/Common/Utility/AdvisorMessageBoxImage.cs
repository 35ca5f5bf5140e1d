/*
 * Lists the icons an advisor message box can show, including None.
 */
namespace TotalCareSetup.Common.Utility
{
    public enum AdvisorMessageBoxImage
    {
        Alert,
        Information,
        None,
        Warning
    }
}
