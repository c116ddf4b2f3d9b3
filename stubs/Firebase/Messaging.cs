// Stand-in for the Firebase Unity SDK (Google): Cloud Messaging. The registration token is made in this process and
// handed to TokenReceived subscribers on the next frame; a message is received only when one is delivered to that token.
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

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>A new subscriber is handed the current token on the next frame, as the SDK does after registering.</summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                var handler = value;
                SdkLoop.Runner.Post(() => handler(null, new TokenReceivedEventArgs(token)));
            }

            remove
            {
            }
        }

        public static Task<string> GetTokenAsync()
        {
            return Task.FromResult(token);
        }

        /// <summary>
        /// A data message the messaging service delivers to the device holding `toToken`: handed to MessageReceived
        /// subscribers on the next frame when it is this device's token; dropped otherwise.
        /// </summary>
        public static void Deliver(string toToken, IDictionary<string, string> data)
        {
            if (toToken != token)
            {
                return;
            }

            var message = new FirebaseMessage { Data = new Dictionary<string, string>(data) };
            SdkLoop.Runner.Post(() => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message)));
        }
    }
}
