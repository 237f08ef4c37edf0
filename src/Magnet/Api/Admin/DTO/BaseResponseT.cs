/*
 * Reply that carries a typed Data payload beside the error code.
 */
namespace Magnet.Api.Admin.DTO
{
    public class BaseResponse<T> : BaseResponse
    {
        public T Data { get; set; }
    }
}
