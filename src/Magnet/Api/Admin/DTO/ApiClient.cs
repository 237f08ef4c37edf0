namespace Magnet.Api.Admin.DTO
{
    /// <summary>
    /// The kind of client that logs in; Login sends it narrowed to byte.
    /// </summary>
    public enum ApiClient : byte
    {
        Windows = 1
    }
}
