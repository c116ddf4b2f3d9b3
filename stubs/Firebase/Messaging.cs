// Stand-in for the Firebase Unity SDK (Google): Cloud Messaging. The registration token is made in this process and
// handed to TokenReceived subscribers on the next frame; nothing is received from a server.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public static class FirebaseMessaging
    {
        private static readonly string token = Guid.NewGuid().ToString("N");
        private static EventHandler<TokenReceivedEventArgs> tokenReceived;

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>A new subscriber is handed the current token on the next frame, as the SDK does after registering.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                tokenReceived += value;
                var handler = value;
                SdkLoop.Runner.Post(() => handler(null, new TokenReceivedEventArgs(token)));
            }

            remove
            {
                tokenReceived -= value;
            }
        }

        public static Task<string> GetTokenAsync()
        {
            return Task.FromResult(token);
        }
    }
}
