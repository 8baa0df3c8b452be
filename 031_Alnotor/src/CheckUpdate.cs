using System;

/// <summary>
/// Update check of the software against the update server.
/// </summary>
public static class CheckUpdate
{
    /// <summary>
    /// Description of a software version that the update server offers.
    /// </summary>
    public class SoftwareVersionDescription
    {
        /// <summary>
        /// Product name.
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Version offered.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Address of the installer file.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// What is new in this version.
        /// </summary>
        public string Description { get; set; }
    }
}
