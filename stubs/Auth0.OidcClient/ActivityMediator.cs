// Stand-in for Auth0.OidcClient (not served here): passes the sign-in callback from the activity to the waiting browser.
namespace Auth0.OidcClient
{
    public class ActivityMediator
    {
        public delegate void MessageReceivedDelegate(string message);

        public static ActivityMediator Instance { get; } = new ActivityMediator();

        public event MessageReceivedDelegate ActivityMessageReceived;

        public void Send(string response) => ActivityMessageReceived?.Invoke(response);

        public void Cancel() => Send("UserCancel");
    }
}
