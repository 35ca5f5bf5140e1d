/*
 * Defines integer event IDs for starting, stopping and failing a granular backup, numbered from
 * 16001.
 */
namespace RalmeNo.GCommon.Utility.I18N
{
    class GranularBackupEventIDsExample
    {
        public const int BackupStarted = 16001;
        public const int BackupStopped = 16002;
        public const int BackupFailed = 16003;
    }
}
