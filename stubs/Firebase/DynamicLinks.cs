// Stand-in for the Firebase Unity SDK (Google): Dynamic Links. No link service is reached: a "short" link is the long
// link built from the components themselves; a link opened on the device (OpenLink) reaches the app as the deep link it carries.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Firebase.DynamicLinks
{
    public enum DynamicLinkPathLength
    {
        Short,
    }

    public sealed class DynamicLinkOptions
    {
        public DynamicLinkPathLength PathLength { get; set; }
    }

    public sealed class IOSParameters
    {
        public IOSParameters(string bundleId)
        {
            BundleId = bundleId;
        }

        public string BundleId { get; }

        public Uri FallbackUrl { get; set; }

        public Uri IPadFallbackUrl { get; set; }
    }

    public sealed class AndroidParameters
    {
        public AndroidParameters(string packageName)
        {
            PackageName = packageName;
        }

        public string PackageName { get; }

        public Uri FallbackUrl { get; set; }
    }

    public sealed class SocialMetaTagParameters
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public Uri ImageUrl { get; set; }
    }

    public sealed class DynamicLinkComponents
    {
        public DynamicLinkComponents(Uri link, string domainUriPrefix)
        {
            Link = link;
            DomainUriPrefix = domainUriPrefix;
        }

        public Uri Link { get; }

        public string DomainUriPrefix { get; }

        public IOSParameters IOSParameters { get; set; }

        public AndroidParameters AndroidParameters { get; set; }

        public SocialMetaTagParameters SocialMetaTagParameters { get; set; }

        /// <summary>The link with all its parameters in the query, under the domain prefix.</summary>
        public Uri LongDynamicLink
        {
            get
            {
                var query = new StringBuilder();
                Add(query, "link", Link);
                Add(query, "apn", AndroidParameters?.PackageName);
                Add(query, "afl", AndroidParameters?.FallbackUrl);
                Add(query, "ibi", IOSParameters?.BundleId);
                Add(query, "ifl", IOSParameters?.FallbackUrl);
                Add(query, "ipfl", IOSParameters?.IPadFallbackUrl);
                Add(query, "st", SocialMetaTagParameters?.Title);
                Add(query, "sd", SocialMetaTagParameters?.Description);
                Add(query, "si", SocialMetaTagParameters?.ImageUrl);
                return new Uri(DomainUriPrefix.TrimEnd('/') + "/?" + query);
            }
        }

        private static void Add(StringBuilder query, string name, object value)
        {
            if (value == null)
            {
                return;
            }

            if (query.Length > 0)
            {
                query.Append('&');
            }

            string text = value is Uri uri ? uri.OriginalString : value.ToString();
            query.Append(name).Append('=').Append(Uri.EscapeDataString(text));
        }
    }

    public sealed class ShortDynamicLink
    {
        internal ShortDynamicLink(Uri url)
        {
            Url = url;
        }

        public Uri Url { get; }

        public IEnumerable<string> Warnings { get; } = new List<string>();
    }

    public sealed class ReceivedDynamicLink
    {
        public Uri Url { get; internal set; }
    }

    public sealed class ReceivedDynamicLinkEventArgs : EventArgs
    {
        public ReceivedDynamicLinkEventArgs(ReceivedDynamicLink receivedDynamicLink)
        {
            ReceivedDynamicLink = receivedDynamicLink;
        }

        public ReceivedDynamicLink ReceivedDynamicLink { get; }
    }

    public static class DynamicLinks
    {
        /// <summary>Raised when the app is opened from a link (see <see cref="OpenLink"/>).</summary>
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        /// <summary>
        /// The device opening the app from a tapped link: a dynamic link (one carrying a "link" parameter, as
        /// GetShortLinkAsync makes them) is resolved to the deep link it carries, which the app receives; any
        /// other link is received as it is.
        /// </summary>
        public static void OpenLink(string url)
        {
            var uri = new Uri(url);
            foreach (string pair in uri.Query.TrimStart('?').Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq) == "link")
                {
                    uri = new Uri(Uri.UnescapeDataString(pair.Substring(eq + 1)));
                    break;
                }
            }

            DynamicLinkReceived?.Invoke(null, new ReceivedDynamicLinkEventArgs(new ReceivedDynamicLink { Url = uri }));
        }

        public static Task<ShortDynamicLink> GetShortLinkAsync(DynamicLinkComponents components, DynamicLinkOptions options)
        {
            return Task.FromResult(new ShortDynamicLink(components.LongDynamicLink));
        }
    }
}
