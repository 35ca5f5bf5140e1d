namespace RalmeNo.GCommon.Utility.I18N
{
    public class ControlServiceCommonEventID
    {
        /// <summary>
        /// Currently, no available Manage Service is online.
        /// </summary>
        public const int NoAvailableAgent = 1001;
    } 
}
