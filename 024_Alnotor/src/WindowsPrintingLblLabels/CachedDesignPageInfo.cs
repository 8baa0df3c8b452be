/*
 * Memoizes parsed label designs keyed by their full XML text, so repeated requests for the same
 * XML skip deserialization and get back the same DesignPageInfo instance.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;

namespace Alnotor.WindowsPrintingLblLabels
{
    public class CachedDesignPageInfo
    {
        /// <summary>
        /// Entries are never removed, so the cache grows with each distinct XML string; a null key
        /// makes the dictionary throw.
        /// </summary>
        System.Collections.Generic.Dictionary<string, DesignPageInfo> CacheDesignPageInfo = new Dictionary<string, DesignPageInfo>();

        public DesignPageInfo GetCachedDesignPageInfo(string pageXml)
        {
            if (CacheDesignPageInfo.ContainsKey(pageXml))
            {
                return CacheDesignPageInfo[pageXml];
            }
            var result = Printing.Labels.DesignPageInfoReader.Deserialize(pageXml);
            CacheDesignPageInfo[pageXml] = result;
            return result;
        }
    }
}
