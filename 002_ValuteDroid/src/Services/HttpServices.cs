/*
 * Sends authenticated HTTP requests and returns either a success flag or the decoded body. Every
 * public method creates its own client with a native handler, passes it to AttivaCloud for a
 * timeout and two credential headers, then sets its own 15-second timeout, which replaces the one
 * AttivaCloud chose. The POST, PUT and DELETE methods return false when the call throws. The two
 * GET methods return the whole body as text, or an empty string when the call throws. The only
 * shared state is the pair of credential strings, which nothing in the class changes.
 */
using ModernHttpClient;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Valute.Services;

namespace Valute.Droid.Services
{
    /// <summary>
    /// Every request builds its own HttpClient, disposed when the call ends, so the credential
    /// headers and timeout set here never carry over between calls.
    /// </summary>
    public class HttpServices
    {

        private string applicationId = "YOUR_PARSE_APPLICATION_ID";
        private string applicationKey = "YOUR_PARSE_WINDOWS_KEY";

        private int httpContentLenght;

        /// <summary>
        /// Any exception from PostAsync is caught, leaving webResponse null and the result false. A
        /// response that does arrive but has a non-success status makes EnsureSuccessStatusCode
        /// throw HttpRequestException, so the only value returned for a received response is true.
        /// </summary>
        public async Task<Boolean> SendPostRequest(string baseUrl, string data, Valute.Entities.FunzioneApp funz)
        {
            Dictionary<string, object> result;

            using var http = new HttpClient(new NativeMessageHandler());

            //Per sucurezza
            AttivaCloud(http, funz);

            http.Timeout = new TimeSpan(0, 0, 15);

            int totalByteLetti = 0;

            var dataStart = DateTime.Now;


            HttpResponseMessage webResponse = null;


            var jsonContent = new StringContent(data);

            try
            {
                webResponse = await http.PostAsync(baseUrl, jsonContent);
            }
            catch (Exception ex)
            {
                Exception e1 = new Exception(ex.Message);
            }

            if (webResponse == null)
            {
                return false;
            }

            return webResponse.EnsureSuccessStatusCode().IsSuccessStatusCode;

        }

        /// <summary>
        /// Works like SendPostRequest with PUT: false when the call throws, an HttpRequestException
        /// on a non-success status, true otherwise.
        /// </summary>
        public async Task<Boolean> SendPutRequest(string baseUrl, string data, Valute.Entities.FunzioneApp funz)
        {
            Dictionary<string, object> result;

            using HttpClient http = new HttpClient(new NativeMessageHandler());

            //Per sucurezza
            AttivaCloud(http, funz);

            http.Timeout = new TimeSpan(0, 0, 15);


            int totalByteLetti = 0;
            var dataStart = DateTime.Now;

            HttpResponseMessage webResponse = null;


            try
            {
                webResponse = await http.PutAsync(baseUrl, new StringContent(data));
            }
            catch (Exception ex)
            {
                Exception e1 = new Exception(ex.Message);
            }

            if (webResponse == null)
            {
                return false;
            }

            return webResponse.EnsureSuccessStatusCode().IsSuccessStatusCode;

        }

        /// <summary>
        /// Sends no body; a throw gives false, a non-success status throws, and a success status
        /// gives true.
        /// </summary>
        public async Task<Boolean> SendDeleteRequest(string baseUrl, Valute.Entities.FunzioneApp funz)
        {
            Dictionary<string, object> result;

            using var http = new HttpClient(new NativeMessageHandler());

            //Per sucurezza
            AttivaCloud(http, funz);

            http.Timeout = new TimeSpan(0, 0, 15);


            int totalByteLetti = 0;
            var dataStart = DateTime.Now;

            HttpResponseMessage webResponse = null;


            try
            {
                webResponse = await http.DeleteAsync(baseUrl);
            }
            catch (Exception ex)
            {
                Exception e1 = new Exception(ex.Message);
            }

            if (webResponse == null)
            {
                return false;
            }

            return webResponse.EnsureSuccessStatusCode().IsSuccessStatusCode;

        }



        /// <summary>
        /// Reads the whole body through a stateful UTF-8 decoder in chunks of at most 1000 bytes.
        /// The status code plays no part, so whatever body arrives is returned as text.
        /// </summary>
        public async Task<string> SendRequest(string url, Valute.Entities.FunzioneApp funz)
        {
            Dictionary<string, object> result;

            using HttpClient http = new HttpClient(new NativeMessageHandler());

            //Per sucurezza
            AttivaCloud(http, funz);

            http.Timeout = new TimeSpan(0, 0, 15);


            int maxCharLetti = 1000;
            String modalita = "content";


            int totalByteLetti = 0;
            int by = 0;

            int index = 0;
            int ek = 0;

            var dataStart = DateTime.Now;

            string mystr = "";

            string webResponseAllString = "";

            HttpResponseMessage welcome = null;

            Boolean eof = false;

            try
            {
                // Since modalita is fixed to "content", the second branch runs and GetAsync
                // buffers the full body before returning.
                if (modalita == "headers")
                {
                    welcome = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                }
                else // Senza Headers
                {
                    welcome = await http.GetAsync(url, HttpCompletionOption.ResponseContentRead);
                }
            }
            catch (Exception ex)
            {
                Exception e1 = new Exception(ex.Message);
                welcome = null;
            }



            // A throw above leaves welcome null, so the method returns an empty string without
            // reading.
            if (welcome != null)
            {
                webResponseAllString = "";
                int numGiri = 0;
                // The decoder keeps the bytes of a character split between two chunks.
                var decoder = Encoding.UTF8.GetDecoder();


                using (var stream = await welcome.Content.ReadAsStreamAsync())


                    do
                    {

                        // For a 2,500-byte body read in full chunks, the passes take 1000, 1000,
                        // 500 and then 0 bytes, so numGiri ends at 4.
                        numGiri = numGiri + 1;

                        byte[] bytes = new byte[maxCharLetti];  // clear the buffer for every read: Isn't efficient? Hum... but, I thought it was safer!


                        by = await stream.ReadAsync(bytes, index, maxCharLetti);

                        //usa encoding
                        char[] chars = new char[decoder.GetCharCount(bytes, 0, by)];
                        // When a multi-byte character is split across two reads, the decoder keeps
                        // its first bytes and emits the whole character on the next pass, so no
                        // replacement characters appear at chunk boundaries.
                        decoder.GetChars(bytes, 0, by, chars, 0);
                        mystr = new string(chars);


                        webResponseAllString = webResponseAllString + mystr;

                        //eof del file
                        if (by < 1)
                        {
                            // ReadAsync returns 0 only at end of stream; that last pass decodes
                            // nothing and adds nothing, and the loop stops.
                            eof = true;

                        }





                    } while (eof == false);
            }


            return webResponseAllString;


        }

        /// <summary>
        /// Same as SendRequest but with chunks of up to 5000 bytes, so a 12,000-byte body takes
        /// passes of 5000, 5000, 2000 and then 0.
        /// </summary>
        public async Task<string> SendRequest_std(string url, Valute.Entities.FunzioneApp funz)
        {
            Dictionary<string, object> result;

            using HttpClient http = new HttpClient(new NativeMessageHandler());



            //Per sucurezza
            AttivaCloud(http, funz);

            http.Timeout = new TimeSpan(0, 0, 15);

            int maxCharLetti = 5000;
            String modalita = "content";


            int totalByteLetti = 0;
            int by = 0;

            int index = 0;
            int ek = 0;

            var dataStart = DateTime.Now;

            string mystr = "";

            string webResponseAllString = "";

            HttpResponseMessage welcome = null;

            Boolean eof = false;

            try
            {
                if (modalita == "headers")
                {
                    welcome = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                }
                else // Senza Headers
                {
                    welcome = await http.GetAsync(url, HttpCompletionOption.ResponseContentRead);
                }
            }
            catch (Exception ex)
            {
                Exception e1 = new Exception(ex.Message);
                welcome = null;
            }



            // A failed GetAsync leaves welcome null, and the empty string is returned.
            if (welcome != null)
            {
                webResponseAllString = "";
                int numGiri = 0;
                // The decoder keeps the bytes of a character split between two chunks.
                var decoder = Encoding.UTF8.GetDecoder();


                using (var stream = await welcome.Content.ReadAsStreamAsync())


                    do
                    {

                        numGiri = numGiri + 1;

                        byte[] bytes = new byte[maxCharLetti];  // clear the buffer for every read: Isn't efficient? Hum... but, I thought it was safer!




                        by = await stream.ReadAsync(bytes, index, maxCharLetti);

                        //usa encoding
                        char[] chars = new char[decoder.GetCharCount(bytes, 0, by)];
                        decoder.GetChars(bytes, 0, by, chars, 0);
                        mystr = new string(chars);


                        webResponseAllString = webResponseAllString + mystr;

                        //eof del file
                        if (by < 1)
                        {
                            eof = true;

                        }





                    } while (eof == false);
            }


            return webResponseAllString;


        }



        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        /// <summary>
        /// Copies the three values into the event arguments as Progr, Totale and Tag; the null
        /// check skips raising when there are no subscribers.
        /// </summary>
        protected void DownloadProgressEvent(int progr, int total, string tag)
        {
            if (this.DownloadProgress != null)
                this.DownloadProgress(this, new DownloadProgressEventArgs
                {
                    Progr = progr,
                    Totale = total,
                    Tag = tag
                });
        }

        //Per sicurezza
        private void AttivaCloud(HttpClient http, Valute.Entities.FunzioneApp funz)
        {
            // A value of 0 picks the TimeSpan constructor whose fourth argument is seconds, so the
            // timeout becomes 100 seconds. Any other value is taken as milliseconds, so 2500 gives
            // 2.5 seconds.
            if (funz.TimeOutMilliSeconds == 0)
            {
                http.Timeout = new TimeSpan(0, 0, 0, 100);
            }
            else
            {
                http.Timeout = new TimeSpan(0, 0, 0, 0, funz.TimeOutMilliSeconds);
            }



            //sicurezza
            http.DefaultRequestHeaders.Add("X-Parse-Application-Id", applicationId);
            // Each call gets a new client, so these headers are added once per client and never
            // build up across requests.
            http.DefaultRequestHeaders.Add("X-Parse-Windows-Key", applicationKey);


        }

    }
}
