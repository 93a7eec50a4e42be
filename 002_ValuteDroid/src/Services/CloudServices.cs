/*
 * Records this installation's device row in a remote REST table named Users2, creating the row on
 * first contact and updating it afterwards. SalvaDeviceAsync fills the shared request settings
 * object. The private task then looks up the newest row for this installation and builds a JSON
 * body from the current app and user settings. It sends a POST when no row id was found, or a PUT
 * to that row otherwise. The lookup result is cached in jObjectDevice, so only the first
 * successful call on an instance queries the table.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using System.Net.Http;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Valute.Entities;
using Valute.Services;
using Valute.Data;

namespace Valute.Droid.Services
{
    public class CloudServices : ICloudService
    {
        private JObject jObject;
        private JObject jObjectDevice;

        /// <summary>
        /// When the environment variable is set, it replaces the default base address that every
        /// request URL is built on.
        /// </summary>
        private string baseServerClass = Environment.GetEnvironmentVariable("VALUTE_PARSE_URL") ?? "https://parseapi.back4app.com/classes/";
        private string request = "";
        private string response = "";
        private HttpServices httpServices = new HttpServices();
        private FunzioneApp funz = new FunzioneApp();

        public async Task<Boolean> SalvaDeviceAsync(string oldUserName, string newUserName, string status)
        {
            funz.AppDb = "NomeUtente";
            funz.NomeFunzione = "NomeUtente";
            funz.AppDb = "PersonalStock";
            funz.NomeDb = "PersonalStock";
            funz.NomeSoloTabella = "Users2";
            funz.NomeTabella = "Users2";
            funz.NomeFase = "Impostazioni";
            // These request settings are passed to every HttpServices call below, including a
            // 10000 ms timeout value.
            funz.TimeOutMilliSeconds = 10000;
            funz.UtilizzaChiamataHttp = true;
            funz.DurataCaching = "N/D";
            funz.DurataCaching = "0";

            bool bret = true;

            // The task's own result is discarded, so callers always receive true, even when the
            // lookup failed and nothing was written.
            await SalvaDeviceAsyncTask(oldUserName, newUserName, status);
            return bret;
        }

        private async Task<Boolean> SalvaDeviceAsyncTask(string oldUserName, string newUserName, string status)
        {
            string deviceId = Impostazioni.InstallationId;
            string _userName = Impostazioni.UserName.ToLower().Trim();

            if (jObjectDevice == null)
            {
                // The filter matches both the installation id and the app's main database name,
                // and ordering by -updatedAt with limit 1 keeps only the most recently updated
                // match.
                request = baseServerClass + "Users2" + "?where=" + "{\"$and\":[{\"installationid\":\"" + deviceId + "\"},{\"originalapp\":\"" + App.MainDbName + "\"}]}";
                request += "&order=-updatedAt&limit=1";

                try
                {
                    response = await httpServices.SendRequest(request, funz);
                    if (response != "")
                        jObjectDevice = JObject.Parse(response);
                }
                catch (Exception)
                {
                    jObjectDevice = null;
                }
                // A failed lookup can't tell whether the row exists, so nothing is written rather
                // than POSTing a duplicate.
                if (jObjectDevice == null)
                    return false;
            }
            JToken jresult = null;
            string oid = "";
            // An empty results array leaves oid empty, which routes the save below to a POST that
            // creates a new row.
            if (jObjectDevice != null && jObjectDevice.ContainsKey("results"))
            {
                jresult = jObjectDevice["results"];
                if (jresult.Count() > 0)
                {
                    jresult = jresult.ElementAt(0);
                    if (jresult != null && jresult.ContainsKey("objectId"))
                        oid = jresult.Get<string>("objectId");
                }
            }

            string cString = "";
            // Only the user name is escaped, through JsonConvert.ToString, which also supplies its
            // quotes; the other values are concatenated as they are, and numesecuzioni and version
            // are written as bare JSON numbers.
            cString = "{" +
                        "\"username\":" + JsonConvert.ToString(_userName) + "," +
                        "\"pushrisposte\":\"" + "N" + "\"," +
                        "\"deviceid\":\"" + Impostazioni.DeviceId + "\"," +
                        "\"installationid\":\"" + Impostazioni.InstallationId + "\"," +
                        "\"playerid\":\"" + "" + "\"," +
                        "\"originalapp\":\"" + "ValutePlus" + "\"," +

                        "\"isenabled\":\"" + "S" + "\", " +
                        "\"isvalid\":\"" + "S" + "\", " +
                        "\"mail\":\"" + "" + "\", " +
                        "\"password\":\"" + "" + "\", " +
                        "\"guid\":\"" + "" + "\", " +

                        "\"numesecuzioni\":" + Impostazioni.NumEsecuzioni + ", " +

                        "\"timezone\":\"" + App.TimeZone.DisplayName + "\", " +
                        "\"language\":\"" + App.TwoLetterLanguage + "\", " +
                        "\"version\":" + App.CurrentAppVersion + ", " +
                        "\"fullversion\":\"" + "N" + "\", " +
                        "\"os\":\"" + App.OS + "\", " +

                        "\"sfondopersonalizzato\":\"" + "N" + "\", " +

                        "\"status\":\"" + status + "\", " +
                        "\"appversion\":\"" + "21" + "\"" +
                        "}";

            if (oid == null || oid == "")
            {
                request = baseServerClass + funz.NomeSoloTabella;         
                try
                {
                    // POST and PUT errors are swallowed, and the method still returns true.
                    await httpServices.SendPostRequest(request, cString, funz);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                request = baseServerClass + funz.NomeSoloTabella + "/" + oid;
                try
                {
                    await httpServices.SendPutRequest(request, cString, funz);
                }
                catch (Exception)
                {
                }
            }

            return true;
        }
    }
}
