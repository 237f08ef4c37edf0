namespace Magnet.Api.Common
{
    /// <summary>
    /// The service's reply code; every reply handler compares it with NoError.
    /// </summary>
    public enum ErrorCodes
    {
        NoError = 0
    }
}
