/*
 * Fetches exchange rates as JSON over HTTP GET and maps them to CambioEnt lists. It covers the
 * latest rates from a base currency, one pair's daily history over a date range, and a single
 * pair's current rate, which reuses the latest-rates call. Every call goes through Get, which
 * joins the base URL and path and parses the body as a JSON object; request and parsing errors
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Valute.Entities;
using Valute.Services;

namespace Valute
{
    /// <summary>
    /// Rates API client; the base URL comes from VALUTE_RATES_URL. A server that can't be reached
    /// throws HttpRequestException to the caller.
    /// </summary>
    public class WebService : IWebService
    {
        /// <summary>
        /// A response slower than 15 seconds cancels the request, which surfaces as
        /// TaskCanceledException.
        /// </summary>
        private readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private readonly string baseUrl = Environment.GetEnvironmentVariable("VALUTE_RATES_URL") ?? "https://api.frankfurter.app";

        private async Task<JObject> Get(string path)
        {
            return JObject.Parse(await http.GetStringAsync(baseUrl.TrimEnd('/') + path));
        }

        public async Task<IList<CambioEnt>> GetCambiAttuali(string cambioDiRifrerimento, IList<string> symbols)
        {
            var json = await Get("/latest?from=" + cambioDiRifrerimento + "&to=" + string.Join(",", symbols));
            // The one date in the response is given to every returned rate.
            var data = DateTime.Parse((string)json["date"], CultureInfo.InvariantCulture);
            return ((JObject)json["rates"]).Properties()
                .Select(p => new CambioEnt { Codice = p.Name, Data = data, Valore = p.Value.Value<decimal>() })
                .ToList();
        }

        public async Task<IList<CambioEnt>> GetStoricoCambio(DateTime dataDa, DateTime dataA, string symbolFrom, string symbolTo)
        {
            var json = await Get("/" + dataDa.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + ".." + dataA.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "?from=" + symbolFrom + "&to=" + symbolTo);
            // The rates object is keyed by day strings; days without symbolTo are skipped and the
            // rest are sorted by date.
            return ((JObject)json["rates"]).Properties()
                .Where(p => p.Value[symbolTo] != null)
                .Select(p => new CambioEnt { Codice = symbolTo, Data = DateTime.Parse(p.Name, CultureInfo.InvariantCulture), Valore = p.Value.Value<decimal>(symbolTo) })
                .OrderBy(c => c.Data)
                .ToList();
        }

        public async Task<decimal?> GetSingoloCambio(string divisaDa, string divisaA)
        {
            var cambi = await GetCambiAttuali(divisaDa, new[] { divisaA });
            // Null when the response has no entry for divisaA.
            return cambi.Where(c => c.Codice == divisaA).Select(c => (decimal?)c.Valore).FirstOrDefault();
        }
    }
}
