/*
 * Contract for objects that report a single integer value through getValue.
 */
namespace TotalCareSetup.Common.Utility
{
    public interface ICeeElementSequence
    {
        int getValue();
    }
}
