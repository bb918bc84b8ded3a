/*
 * Callback signatures for token requests and tweet posting: each gets a success flag, and token
 * callbacks also get a response.
 */
using UnityEngine;
using System.Security.Cryptography;

namespace Twitter
{
    public delegate void RequestTokenCallback( bool success, RequestTokenResponse response );
    public delegate void AccessTokenCallback( bool success, AccessTokenResponse response );
    public delegate void PostTweetCallback( bool success );
}
