namespace BrimerelFisher.Xcalibur.HomePage.Constants
{
    /// <summary>
    /// The permission ids of the sequence file commands whose visibility the access check decides.
    /// </summary>
    internal enum AccessControlIds : uint
    {
        Save = AccessPermissionTypes.FileSavingFiles,
        Import = AccessPermissionTypes.SeqOpImportSequence,
        Export = AccessPermissionTypes.SeqOpExportSequence
    }
}
