// Stand-in for WiX DTF's Microsoft.Deployment.Compression.CompressionLevel: how hard an archive packer
// compresses. The cabinet stand-in (Microsoft.Deployment.Compression.Cab) stores files uncompressed.
namespace Microsoft.Deployment.Compression
{
    public enum CompressionLevel
    {
        /// <summary>Files are stored as they are.</summary>
        None = 0
    }
}
