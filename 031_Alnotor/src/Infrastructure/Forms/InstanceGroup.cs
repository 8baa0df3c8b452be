/*
 * Holds a named list of InstanceDisplay items, starting empty rather than null; ToString returns
 * Name for display.
 */
using System.Collections.Generic;

namespace Alnotor.Infrastructure.Forms
{
    public class InstanceGroup
    {
        public InstanceGroup()
        {
            this.AppInstances = new List<InstanceDisplay>();
        }
        public string Name { get; set; }
        public List<InstanceDisplay> AppInstances { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
	}
}
