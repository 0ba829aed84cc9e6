// Stand-in for the company's web app, whose server is not part of this project and can't be had
// here. It signs in the users of the data file beside it and serves their tenant's items.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace StandIns
{
    public class WebAppStandIn
    {
        private readonly JsonArray _tenants;
        private readonly ConcurrentDictionary<string, int> _tenantIdOfToken = new ConcurrentDictionary<string, int>();

        public WebAppStandIn(string dataFile)
        {
            _tenants = JsonNode.Parse(File.ReadAllText(dataFile))["tenants"].AsArray();
        }

        public void Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    Serve(await listener.GetContextAsync());
                }
            });
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "POST /api/login":
                    body = Login(JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd()));
                    break;
                case "GET /api/csvuploads/":
                    body = ItemsOfTenant(request, "csvUploads");
                    break;
                case "GET /api/exit_alarm/":
                    body = ItemsOfTenant(request, "openPositions");
                    break;
                default:
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
            }
            if (body == null)
            {
                context.Response.StatusCode = 401;
                context.Response.Close();
                return;
            }
            context.Response.ContentType = "application/json";
            context.Response.Close(Encoding.UTF8.GetBytes(body), false);
        }

        private string Login(JsonNode credentials)
        {
            var tenant = _tenants.FirstOrDefault(t =>
                (string)t["username"] == (string)credentials["username"] && (string)t["password"] == (string)credentials["password"]);
            if (tenant == null)
                return new JsonObject { ["status"] = "error" }.ToJsonString();
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
            _tenantIdOfToken[token] = (int)tenant["id"];
            return new JsonObject { ["status"] = "success", ["tenantId"] = (int)tenant["id"], ["token"] = token }.ToJsonString();
        }

        // The items of the tenant whose token the request carries, when its TenantId header names that
        // tenant; otherwise null.
        private string ItemsOfTenant(HttpListenerRequest request, string items)
        {
            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Token ") || !_tenantIdOfToken.TryGetValue(authorization.Substring(6), out var tenantId)
                || request.Headers["TenantId"] != tenantId.ToString())
                return null;
            return _tenants.First(t => (int)t["id"] == tenantId)[items].ToJsonString();
        }
    }
}
