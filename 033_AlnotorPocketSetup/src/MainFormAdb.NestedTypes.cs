/*
 * Nested helper types for the form: a path wrapper displayed by its path text, a parameterless
 * delegate type, and a target-kind enum for none, Windows or Android.
 */
using System.IO;
using System.Windows.Forms;
using System.Management;

using SharpAdbClient;

using Alnotor.Infrastructure;
using Alnotor.Common;
using Alnotor.DataCollection;

namespace Alnotor.PocketSetup
{
    public partial class MainFormAdb : Form
    {
        private class PathElement
        {
            public PathElement(string path)
            {
                Path = path;
            }
            public string Path { get; set; }
            public bool CheckRootAvaible { get; set; }
            public override string ToString()
            {
                return Path;
            }
            /// <summary>
            /// Identity hash, consistent with the unoverridden Equals, so elements with equal paths
            /// still count as distinct in hashed collections.
            /// </summary>
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }
        }

        private delegate void RemoteDeviceHandler();

        private enum TSD_Type
        {
            None = 0,
            Win = 1,
            Android = 2,
        }
    }
}
