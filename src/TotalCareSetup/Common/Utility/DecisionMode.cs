/*
 * Declares two decision modes, OnClose and OnExit, with no behaviour attached here.
 */
namespace TotalCareSetup.Common.Utility
{
    public enum DecisionMode { OnClose, OnExit }
}
