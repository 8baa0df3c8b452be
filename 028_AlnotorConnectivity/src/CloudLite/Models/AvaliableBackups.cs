/*
 * Pairs a list of backup entries with an integer count of matched backups.
 */
using System.Collections.Generic;

namespace Alnotor.Connectivity.CloudLite.Models
{
    public class AvaliableBackups
    {
        public List<BackupEntryInfoResponse> backups { get; set; }
        public int totalBackupMatched { get; set; }
    }
}
