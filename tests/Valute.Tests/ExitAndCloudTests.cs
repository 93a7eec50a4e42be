/*
 * Checks the exit dialog, the record the app keeps on the Parse server, and HttpServices' four
 * request kinds against the shared test server. Rows reads the Users2 rows for one installation
 * id. The app stores that id in its settings file, so a second run of the same Phone finds the
 * same row.
 */
using Newtonsoft.Json.Linq;
using Valute.Droid.Services;
using Valute.Entities;
using Xunit;

namespace Valute.Tests
{
    public class ExitAndCloudTests
    {
        private static JArray Rows(string installation)
        {
            var http = new HttpClient();
            http.DefaultRequestHeaders.Add("X-Parse-Application-Id", "test");
            // The where filter matches installationid exactly and is escaped because it travels in
            // the query string.
            var where = Uri.EscapeDataString("{\"installationid\":\"" + installation + "\"}");
            return (JArray)JObject.Parse(http.GetStringAsync(TestServers.Servers.BaseUrl + "/classes/Users2?where=" + where).Result)["results"];
        }

        [Fact]
        public void BackAsksToExitAndYesMarksTheDeviceOfflineAndEndsTheApp()
        {
            var phone = new Phone();
            var output = phone.Run("back", "answer No", "back", "answer Yes", "show");
            var screens = output.Split("\n> ");
            Assert.Contains("alert Valute Plus: Do you want to close the app? [Yes] [No]", screens[1]);
            Assert.Contains("tabs: Converter | Chart | [Rates]", screens[2]);
            Assert.DoesNotContain("alert", screens[2]);
            // Five parts are the start screen and four echoed touches; "show" is never echoed
            // because the loop stops once Yes ends the app.
            Assert.Equal(5, screens.Length);

            var rows = Rows(phone.Setting("installationid"));
            // One row after each run means a later start updates its row and adds none;
            // numesecuzioni goes from 1 to 2 across the two runs.
            Assert.Single(rows);
            Assert.Equal("offline", (string)rows[0]["status"]);
            Assert.Equal(1, (int)rows[0]["numesecuzioni"]);

            phone.Run("back", "answer Yes");
            rows = Rows(phone.Setting("installationid"));
            Assert.Single(rows);
            Assert.Equal(2, (int)rows[0]["numesecuzioni"]);
        }

        [Fact]
        public async Task HttpServicesCallsTheParseServerWithItsHeaders()
        {
            var http = new HttpServices();
            var funz = new FunzioneApp();
            var table = TestServers.Servers.BaseUrl + "/classes/Prova";

            Assert.True(await http.SendPostRequest(table, "{\"nome\":\"uno\"}", funz));
            var id = (string)JObject.Parse(await http.SendRequest(table, funz))["results"][0]["objectId"];
            Assert.True(await http.SendPutRequest(table + "/" + id, "{\"nome\":\"due\"}", funz));
            Assert.Equal("due", (string)JObject.Parse(await http.SendRequest(table + "/" + id, funz))["nome"]);
            Assert.True(await http.SendDeleteRequest(table + "/" + id, funz));
            // The class is empty again after the delete, which holds only while no other test
            // writes to Prova on the shared server.
            Assert.Empty(JObject.Parse(await http.SendRequest(table, funz))["results"]);

            var unreachable = "http://127.0.0.1:9/classes/Prova";
            // Against an address with no server, each call returns "" or false instead of
            // throwing.
            Assert.Equal("", await http.SendRequest(unreachable, funz));
            Assert.False(await http.SendPostRequest(unreachable, "{}", funz));
            Assert.False(await http.SendPutRequest(unreachable + "/x", "{}", funz));
            Assert.False(await http.SendDeleteRequest(unreachable + "/x", funz));
        }
    }
}
