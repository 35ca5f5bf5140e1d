/*
 * Lists the answers Yes, Later and No, plus a None value.
 */
namespace TotalCareSetup.Common.Utility
{
    public enum ThreeWayDecision
    {
        Yes,
        Later,
        No,
        None
    }
}
