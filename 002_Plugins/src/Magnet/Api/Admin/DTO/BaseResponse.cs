namespace Magnet.Api.Admin.DTO
{
    using Magnet.Api.Common;

    public class BaseResponse
    {
        public ErrorCodes ErrorCode { get; set; }
    }
}
