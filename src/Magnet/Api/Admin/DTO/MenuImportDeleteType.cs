namespace Magnet.Api.Admin.DTO
{
    /// <summary>
    /// What the service deletes before a menu import; MenuImport sends the value as int. The
    /// values are the service's own, and no code here names one.
    /// </summary>
    public enum MenuImportDeleteType
    {
    }
}
