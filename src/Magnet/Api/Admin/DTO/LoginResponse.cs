/*
 * Login reply: the error code plus the token the later calls send.
 */
namespace Magnet.Api.Admin.DTO
{
    public class LoginResponse : BaseResponse
    {
        public string SessionToken { get; set; }
    }
}
