
/*
 * Holds the token and token secret of a request-token response.
 */
namespace Twitter
{
    public class RequestTokenResponse
    {
        public RequestTokenResponse()
        {
        }
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }
}
