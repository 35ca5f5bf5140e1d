/*
 * Callback signature that receives an AdvisorMessageBoxResult from an advisor message box.
 */
namespace TotalCareSetup.Common.Utility
{
    public delegate void AdvisorMessageBoxCallback(AdvisorMessageBoxResult advisorMessageBoxResult);

}
