/*
 * Event data carrying one refresh token string, set once in the constructor.
 */
namespace NorreVio.Api.Client;

public class RefreshTokenChangedEventArgs : EventArgs
{
    public RefreshTokenChangedEventArgs(string refreshToken)
    {
        RefreshToken = refreshToken;
    }

    public string RefreshToken { get; }
}
