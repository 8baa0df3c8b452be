namespace Alnotor.Requirements {
    /// <summary>
    /// Режим запуска программы проверки требований (без ключей - окно проверок)
    /// </summary>
    public enum StartupType {
        GUI,
        Console,
        RegistryRights,
        FolderRights,
        Certificate,
        CertInstall,
        SaveCertPinToContext,
        RegistryOneCAndFix,
        SetFirewallRule,
        RemoveFirewallRule
    }
}
