/*
 * Turns a backup entry received from the cloud service into a BackupEntryInfo. The plain fields
 * are copied one to one. When metadata is present, each DocumentMetadata property is matched by
 * name against BackupEntryInfo through reflection, and the element's value is converted to the
 * target property's type.
 */
using Alnotor.Connectivity.CloudLite.Models;
using Alnotor.Connectivity.CloudLite.Models.Response;
using System;
using System.Reflection;

namespace Alnotor.Connectivity.CloudLite
{
    public class BackupEntryInfoResponse
    {
        public Guid id { get; set; }
        public string fileName { get; set; }

        public string token { get; set; }

        public string deviceId { get; set; }
        public ContentTypeEnum type { get; set; }

        public string hash { get; set; }
        public DateTime backupTime { get; set; }
        public DocumentMetadata metadata { get; set; }
        public BackupEntryInfo MapToBackupEntryInfo()
        {
            BackupEntryInfo info = new BackupEntryInfo()
            {
                id = id,
                fileName = fileName,
                token = token,
                deviceId = deviceId,
                type = type,
                hash = hash,
                backupTime = backupTime

            };
            if (metadata != null)
            {
                var type = typeof(BackupEntryInfo);
                //Fill in metadata properties
                foreach (var prop in typeof(DocumentMetadata).GetProperties())
                {
                    // Every DocumentMetadata property is cast to MetadataElement, so a property of
                    // any other type throws InvalidCastException here.
                    MetadataElement el = (MetadataElement)prop.GetValue(metadata);
                    var infoProp = type.GetProperty(prop.Name);
                    // A metadata property is skipped when BackupEntryInfo has no property of that
                    // name or the element is null. A match overwrites whatever the initializer
                    // above set, and an exception from Convert.ChangeType (for example text that
                    // is not a number going into an int property) is not caught here.
                    if (infoProp != null && el!=null)
                    {
                        //Cast val to desired field type
                        infoProp.SetValue(info, Convert.ChangeType(el.Value, infoProp.PropertyType));
                    }
                }
            }
             return info;
        }
    }
}
