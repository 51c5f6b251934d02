/*
 * Normalizes a typed client address into an https URL for the portal. Input is lowercased, forced
 * to https, trimmed and given a trailing slash, and other valid https addresses pass through.
 * Portal hosts, the bare host "client" and unparseable names are rewritten through a UriBuilder,
 * and failures yield an empty string.
 */
using System;

namespace BriraTix.Facilitator.Model {
    public static class ClientUrlHelper {
        private const string AlchemyUrl = "lmsportal.example";
        private const string MellemexUrl = "client.lmsportal.example";
        private const string AlchemyTestUrl = "testportal.example";

        public static string ScrubUrl(string url) {
            if (string.IsNullOrEmpty(url)) {
                return url;
            }

            url = url.ToLower();
            url = url.Replace("http://", "https://");

            url = url.Trim();
            // An inner space makes the value unusable, so the result is empty instead of an
            // exception.
            if (url.Contains(" ")) {
                return string.Empty;
            }

            if (!url.EndsWith("/")) {
                url += "/";
            }

            Uri uc;

            // client.lmsportal.example contains the portal host, so it falls through to the
            // rewrites below.
            if (Uri.TryCreate(url, UriKind.Absolute, out uc)
                && uc.Scheme == Uri.UriSchemeHttps
                && !url.ToLower().Contains(AlchemyUrl) &&
                !url.ToLower().Contains(AlchemyTestUrl)) {
                return uc.ToString();
            }

            UriBuilder ub;
            try {
                // Port -1 drops any explicit port from the output.
                ub = new UriBuilder(url) {Scheme = "https", Port = -1};
            } catch (Exception) {
                return string.Empty;
            }

            var host = ub.Host;
            var path = ub.Path;

            if (host.Equals(MellemexUrl)) {
                ub.Path = string.Empty;

                return ub.ToString();
            }

            if (host.Contains(AlchemyTestUrl)) {
                return ub.ToString();
            }

            if (host.Equals("client", StringComparison.InvariantCultureIgnoreCase)) {
                ub.Host = MellemexUrl;
                ub.Path = string.Empty;

                return ub.ToString();
            }

            // Tenant subdomains such as acme.lmsportal.example keep their path.
            if (host.Contains(".lmsportal.example") && !host.Contains("www.")) {
                return ub.ToString();
            }

            if (host.Contains(AlchemyUrl) && !host.Contains("www.")) {
                ub.Host = "www." + AlchemyUrl;
                ub.Path = path;
            }

            if (host.Contains(AlchemyUrl)) {
                return ub.ToString();
            }

            ub.Host = "www." + AlchemyUrl;
            ub.Path = url;

            return ub.ToString();
        }
    }
}
