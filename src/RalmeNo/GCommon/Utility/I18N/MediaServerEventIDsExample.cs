/*
 * Defines event IDs for the media server and for granular backup, numbered from 10001.
 */
namespace RalmeNo.GCommon.Utility.I18N
{
    class MediaServerEventIDsExample
    {
        public const int MediaServerStarted = 10001;
        public const int MediaServerStopped = 10002;
        /// <summary>
        /// These granular backup IDs are distinct from the 16001 to 16003 values in
        /// GranularBackupEventIDsExample.
        /// </summary>
        public const int GranularBackupStarted = 10003;
        public const int GranularBackupStopped = 10004;
        public const int GranularBackupFailed = 10005;
    }
}
