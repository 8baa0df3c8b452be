/*
 * Bundles a device id, a content type and a file name into one settable key object.
 */
using System;

namespace Alnotor.Connectivity.CloudLite.Models
{
    public class FileKeyViewModel
    {
        public string DeviceId { get; set; }

        public ContentTypeEnum Type { get; set; }

        public string FileName { get; set; }
    }
}
