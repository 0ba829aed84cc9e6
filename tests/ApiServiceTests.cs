/*
 * Tests ApiService against the local web app server that WebAppStandIn runs on port 8000. The
 * first test signs in over HTTP, fills UserService from the answer, and checks that only that
 * tenant's open positions and uploads come back. The second test clears the token and expects
 * null.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using GalviRex.Services;
using Newtonsoft.Json;
using StandIns;
using Xunit;

namespace Tests
{
    // One class, as UserService holds the signed-in user for the whole process.
    public class ApiServiceTests
    {
        static ApiServiceTests()
        {
            // The static constructor runs once, before the first test of this class, so the
            // listener on this prefix is started only once for both tests.
            new WebAppStandIn(Path.Combine(AppContext.BaseDirectory, "webapp.json")).Start("http://127.0.0.1:8000/");
        }

        [Fact]
        public async Task SignedInTenantGetsItsOwnOpenPositionsAndCsvUploads()
        {
            // The request that LoginViewModel sends, and what it stores of the answer.
            using (var client = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(new { username = "trader2", password = "trader2-pass" }),
                    Encoding.UTF8, "application/json");
                var response = await client.PostAsync("http://127.0.0.1:8000/api/login", content);
                dynamic jsonObj = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                Assert.True(jsonObj.status == "success");
                UserService.SetCurrentTenantId(Convert.ToInt32(jsonObj.tenantId));
                UserService.SetCurrentToken(jsonObj.token.ToString());
            }
            var apiService = new ApiService(UserService.GetCurrentTenantId());

            var openPositions = await apiService.GetOpenPositionsAsync();
            var csvUploads = await apiService.GetCsvUploadsAsync();

            Assert.Equal(new[] { "TSLA" }, openPositions.Select(p => p.Symbol));
            Assert.Equal((10, 240, 225.5), (openPositions[0].Quantity, openPositions[0].EntryPrice, openPositions[0].ExitAlarmPrice));
            Assert.Equal(new[] { "options-2026-11.csv" }, csvUploads.Select(u => u.FileName));
            Assert.Equal(new DateTime(2026, 12, 3, 17, 5, 0), csvUploads[0].UploadedAt);
        }

        [Fact]
        public async Task WithoutATokenOpenPositionsAreNull()
        {
            // With no token, the request carries no valid "Token " authorization. The server's
            // ItemsOfTenant then returns null and answers 401, a non-success status that leaves
            // GetOpenPositionsAsync with null.
            UserService.SetCurrentToken(null);

            Assert.Null(await new ApiService(1).GetOpenPositionsAsync());
        }
    }
}
