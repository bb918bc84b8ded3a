
/*
 * Holds the token, token secret, user ID and screen name of an access-token response.
 */
namespace Twitter
{
    public class AccessTokenResponse
    {
        public AccessTokenResponse()
        {
        }
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string UserId { get; set; }
        public string ScreenName { get; set; }
    }
}
