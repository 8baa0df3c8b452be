/*
 * Pairs a size with its DesignPageInfo; DesignPageInfo keeps one in its internal ForResizePageInfo
 * property, which Clone does not copy.
 */
using System.Drawing;

namespace Alnotor.Printing.Labels
{
    internal class ForResizePageInfo
    {
        public ForResizePageInfo(Size size, DesignPageInfo designPageInfo)
        {
            this.Size = size;
            this.DesignPageInfo = designPageInfo;
        }

        public Size Size { get; set; }
        public DesignPageInfo DesignPageInfo { get; set; }

    }
}
