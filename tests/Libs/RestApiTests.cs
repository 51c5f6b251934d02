using Alchemy.RestApi;
using Xunit;

namespace BriraTix.Tests.Libs
{
    /// <summary>
    /// What the REST classes do without a server: the client's base address and the next page
    /// taken from a response's "Links" header.
    /// </summary>
    public class RestApiTests
    {
        [Theory]
        [InlineData("lms.example/acme/", "https://lms.example/acme/api")]
        [InlineData("lms.example", "https://lms.example/api")]
        public void Client_addresses_the_api_under_the_configured_host(string restUrl, string baseUrl)
        {
            Assert.Equal(baseUrl, new RestBase("Player").CreateRestClient("https", restUrl).Options.BaseUrl.ToString());
        }

        [Theory]
        [InlineData("https://lms.example/acme/", "https://lms.example/acme/api")]
        [InlineData("lms.example", "https://www.learning-portal.example/lms.example/api")]
        [InlineData(" ", null)]
        public void Client_from_a_full_or_partial_address(string url, string baseUrl)
        {
            // A full address is used as given with "api" appended. A bare host is placed under a
            // fixed portal address. Whitespace gives no client at all, which is why the call uses
            // ?.
            Assert.Equal(baseUrl, new RestBase("Player").CreateRestClient(url)?.Options.BaseUrl.ToString());
        }

        [Theory]
        [InlineData("<https://lms.example/api/courses/?page=2&per_page=100>; rel=\"next\", <https://lms.example/api/courses/?page=9>; rel=\"last\"", "/courses/?page=2&per_page=100")]
        [InlineData("<https://lms.example/api/courses/?page=1>; rel=\"prev\", <https://lms.example/api/courses/?page=9>; rel=\"last\"", "")]
        [InlineData(null, "")]
        public void Paging_follows_the_next_link(string links, string next)
        {
            // Only a rel="next" entry counts, and the part after "/api" is returned. A header
            // without one, or a null header, gives "".
            Assert.Equal(next, new RestBase("Player").GetNextWebAddress(links));
        }
    }
}
