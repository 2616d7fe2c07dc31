/*
 * Account token access: email and access token are read directly, while the ID token arrives
 * through a callback.
 */
namespace GooglePlayGames
{
    using System;

    internal interface TokenClient
    {
        string GetEmail();

        string GetAccessToken();

        void GetIdToken(string serverClientId, Action<string> idTokenCallback);

        void SetRationale(string rationale);
    }
}
