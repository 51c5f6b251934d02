// Stand-in for the vendor's SOAP-style webservice as the player posts to it (SimpleSoap): one POST
// at /plugins/quatetro/public/quatetro_webservices.php, an envelope whose header names the account
// (user, and password as the lowercase md5 of the password in accounts.json) and whose body holds
// one operation. Answers are text/xml; a refusal is a <faultstring>.
// - <Students /> answers soap/students.xml (the worksite's learners, <Student> elements).
// - <TrainingRecords><TrainingRecord>..</TrainingRecord></TrainingRecords> stores the record in
//   soap/training_records/ and answers XML OK.
// - <Poll /> answers soap/poll.xml (the commands waiting for this player), else no items.
// - <GetTrainingIDs><start/><end/></GetTrainingIDs> answers, inside an envelope, the DateTimestamp of
//   each stored record whose day falls in that range of days, one <id> each.
// - <ReportResult>..</ReportResult> is stored in soap/report_results/ and answered XML OK.
// - An empty body (the player's reachability probe) and a GET (its proxy check) are answered with an
//   empty envelope.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace VendorCloud.Endpoints;

public static class SoapEndpoints
{
    public const string Path = "/plugins/quatetro/public/quatetro_webservices.php";
    private const string XmlOk = "XML OK";

    public static void MapSoap(this IEndpointRouteBuilder app, string dataFolder)
    {
        string soap = System.IO.Path.Combine(dataFolder, "soap");

        app.MapGet(Path, () => Xml("<Envelope />"));

        app.MapPost(Path, async (HttpRequest request) =>
        {
            string body = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
            if (body.Length == 0) return Xml("<Envelope />");

            XElement envelope;
            try
            {
                envelope = XElement.Parse(body);
            }
            catch (System.Xml.XmlException ex)
            {
                return Fault("Not XML: " + ex.Message);
            }

            string user = HeaderValue(envelope, "user");
            string password = HeaderValue(envelope, "password");
            bool known = Accounts(dataFolder).Any(a => (string)a?["username"] == user
                && string.Equals(Md5((string)a?["password"] ?? ""), password, StringComparison.OrdinalIgnoreCase));
            if (!known) return Fault("Invalid user or password.");

            var operation = envelope.Elements().FirstOrDefault(e => e.Name.LocalName == "Body")?.Elements().FirstOrDefault();
            switch (operation?.Name.LocalName)
            {
                case "Students":
                    string students = System.IO.Path.Combine(soap, "students.xml");
                    return File.Exists(students) ? Xml(File.ReadAllText(students)) : Fault("No learners for this worksite.");
                case "TrainingRecords":
                    var record = operation.Element("TrainingRecord");
                    if (record == null) return Fault("No TrainingRecord.");
                    Store(System.IO.Path.Combine(soap, "training_records"), record);
                    return Xml($"<Response>{XmlOk}</Response>");
                case "Poll":
                    string poll = System.IO.Path.Combine(soap, "poll.xml");
                    return Xml(File.Exists(poll) ? File.ReadAllText(poll) : "<Commands />");
                case "GetTrainingIDs":
                    return TrainingIds(System.IO.Path.Combine(soap, "training_records"),
                        (string)operation.Element("start"), (string)operation.Element("end"));
                case "ReportResult":
                    Store(System.IO.Path.Combine(soap, "report_results"), operation);
                    return Xml($"<Response>{XmlOk}</Response>");
                default:
                    return Fault("Unknown operation " + operation?.Name.LocalName);
            }
        });
    }

    private static IResult TrainingIds(string folder, string start, string end)
    {
        if (!DateTime.TryParse(start, CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)
            || !DateTime.TryParse(end, CultureInfo.InvariantCulture, DateTimeStyles.None, out var to))
        {
            return Fault("start and end must be dates.");
        }

        var ids = new XElement("TrainingIDs");
        if (Directory.Exists(folder))
        {
            foreach (string file in Directory.GetFiles(folder, "*.xml").Order())
            {
                string id = (string)XElement.Load(file).Element("DateTimestamp");
                if (DateTime.TryParse(id, CultureInfo.InvariantCulture, DateTimeStyles.None, out var at) && at.Date >= from.Date && at.Date <= to.Date)
                {
                    ids.Add(new XElement("id", id));
                }
            }
        }

        return Xml(Envelope(ids.ToString()));
    }

    private static void Store(string folder, XElement element)
    {
        Directory.CreateDirectory(folder);
        element.Save(System.IO.Path.Combine(folder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfffffff") + ".xml"));
    }

    private static string HeaderValue(XElement envelope, string name) =>
        (string)envelope.Elements().FirstOrDefault(e => e.Name.LocalName == "Header")?.Element(name);

    private static JsonArray Accounts(string dataFolder)
    {
        string file = System.IO.Path.Combine(dataFolder, "accounts.json");
        return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsArray() : new JsonArray();
    }

    private static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

    private static IResult Xml(string xml) => Results.Text("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xml, "text/xml", Encoding.UTF8);

    private static string Envelope(string body) =>
        $"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>{body}</SOAP-ENV:Body></SOAP-ENV:Envelope>";

    private static IResult Fault(string message) =>
        Xml(Envelope($"<SOAP-ENV:Fault><faultcode>SOAP-ENV:Client</faultcode><faultstring>{System.Security.SecurityElement.Escape(message)}</faultstring></SOAP-ENV:Fault>"));
}
