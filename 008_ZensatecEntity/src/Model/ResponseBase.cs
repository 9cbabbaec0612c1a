/*
 * Shared base for responses: an error code, a success flag and an error message.
 */
namespace Zensatec.Entity.Model
{
    public class ResponseBase
    {
        public int errorCode { get; set; }
        public bool success { get; set; }
        public string errorMessage { get; set; }
    }
}
