namespace Magnet.Api.Admin.DTO
{
    using Magnet.Api.Common;
    using RestSharp.Deserializers;

    public class BaseResponse
    {
        // Kept as the number the service sent: RestSharp reads a code that ErrorCodes does not
        // name as the enum's default, NoError.
        [DeserializeAs(Name = "ErrorCode")]
        public int ErrorCodeValue { get; set; }

        public ErrorCodes ErrorCode => (ErrorCodes)ErrorCodeValue;
    }
}
