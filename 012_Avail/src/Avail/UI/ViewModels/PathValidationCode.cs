namespace Avail.UI.ViewModels
{
    /// <summary>
    /// Result of checking a folder picked for a stream definition.
    /// </summary>
    public enum PathValidationCode
    {
        Valid,
        InvalidLocalPath,
        InvalidDFSPath,
        InvalidDFSNamespace
    }
}
