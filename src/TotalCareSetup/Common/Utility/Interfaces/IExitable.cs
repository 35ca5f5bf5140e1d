/*
 * Contract for objects that run their own exit handling through OnExit.
 */
namespace TotalCareSetup.Common.Utility.Interfaces
{
    public interface IExitable
    {
        void OnExit();
    }
}
