/*
 * On exit, sends buffered usage data through CeementManager.SendCeementInfo, letting its
 * exceptions propagate.
 */
using TotalCareSetup.Common.Utility.Interfaces;

namespace TotalCareSetup.Common.Utility
{
    public class CeementSender : IExitable
    {
        public void OnExit()
        {
            CeementManager.SendCeementInfo();
        }
    }
}
