// Plain stand-in for the resource-handler types of the commercial browser view (EO.WebBrowser): a handler
// claims the requests it matches and writes their responses.
using System.IO;

namespace EO.WebBrowser
{
    public abstract class ResourceHandler
    {
        public abstract bool Match(Request request);

        public abstract void ProcessRequest(Request request, Response response);
    }

    public class Request
    {
        public Request(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public class Response
    {
        public int StatusCode { get; set; } = 200;
        public string ContentType { get; set; }
        public Stream OutputStream { get; } = new MemoryStream();
    }
}
