/*
 * Builds, for one reference currency, the list of currency pairs it can be quoted against. The
 * constructor parses an embedded instrument list in JSON, adds a self pair for the reference, then
 * adds every instrument whose first or second code matches the reference, orienting each key as
 * reference_other and marking those matched on the second code as inverted. Descriptions, flags
 * and zones come from a DiviseAvailable catalogue; the finished list is sorted by zone and target
 * code and then read through GetDivise and the two lookup methods.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valute.Entities
{
    /// <summary>
    /// Zone order drives the sort in DiviseEnt, so Altri, given to codes missing from the
    /// catalogue, sorts after every named zone.
    /// </summary>
    public enum ZonaEnum {None = 0, Europa = 1, America = 2, Asia = 3, Oceania = 4, Africa = 5, Altri = 6 };

    public class DiviseEnt
    {
        /// <summary>
        /// Pairs built for the reference currency; replaced by a sorted copy at the end of the
        /// constructor.
        /// </summary>
        IList<DivisaEnt> diviseList;
        /// <summary>
        /// Catalogue used to attach description, flag and zone to each target code.
        /// </summary>
        DiviseAvailable diviseAvailable;
        JObject jObject;
        string divise;

        /// <summary>
        /// Running counter for DivisaEnt.Index; it starts at 0 and is incremented before each new
        /// pair, so the first pair added gets 1.
        /// </summary>
        int index;

        /// <summary>
        /// divisaRiferimento is compared case-insensitively with instrument codes but copied as
        /// given into keys and DivisaDa, so "eur" yields keys such as "eur_GBP".
        /// </summary>
        public DiviseEnt(string divisaRiferimento)
        {
            divise = "";

            //diviseAvailable
            diviseAvailable = new DiviseAvailable();

            diviseList = new List<DivisaEnt>();
            divise = "";
            // Each instrument carries a name made of two codes joined by an underscore, plus the
            // type, display name, display precision and minimum trade size that AggiungiDivisa
            // reads.
            divise += "{'instruments':[{'name':'CAD_CHF','type':'CURRENCY','displayName':'CAD/CHF','displayPrecision':5,'minimumTradeSize':'1'},{'name':'NZD_CHF','type':'CURRENCY','displayName':'NZD/CHF','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_GBP','type':'CURRENCY','displayName':'EUR/GBP','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_JPY','type':'CURRENCY','displayName':'EUR/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'USD_CZK','type':'CURRENCY','displayName':'USD/CZK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_NZD','type':'CURRENCY','displayName':'GBP/NZD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'NZD_HKD','type':'CURRENCY','displayName':'NZD/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'SGD_JPY','type':'CURRENCY','displayName':'SGD/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'USD_NOK','type':'CURRENCY','displayName':'USD/NOK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_DKK','type':'CURRENCY','displayName':'EUR/DKK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_PLN','type':'CURRENCY','displayName':'EUR/PLN','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_AUD','type':'CURRENCY','displayName':'EUR/AUD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'TRY_JPY','type':'CURRENCY','displayName':'TRY/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'AUD_HKD','type':'CURRENCY','displayName':'AUD/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'AUD_NZD','type':'CURRENCY','displayName':'AUD/NZD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_HKD','type':'CURRENCY','displayName':'EUR/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_HKD','type':'CURRENCY','displayName':'USD/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_DKK','type':'CURRENCY','displayName':'USD/DKK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_PLN','type':'CURRENCY','displayName':'GBP/PLN','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_NZD','type':'CURRENCY','displayName':'EUR/NZD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'NZD_JPY','type':'CURRENCY','displayName':'NZD/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'EUR_CAD','type':'CURRENCY','displayName':'EUR/CAD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'AUD_USD','type':'CURRENCY','displayName':'AUD/USD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'AUD_CAD','type':'CURRENCY','displayName':'AUD/CAD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_SGD','type':'CURRENCY','displayName':'GBP/SGD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_SEK','type':'CURRENCY','displayName':'USD/SEK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'CAD_SGD','type':'CURRENCY','displayName':'CAD/SGD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_CHF','type':'CURRENCY','displayName':'USD/CHF','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_HUF','type':'CURRENCY','displayName':'EUR/HUF','displayPrecision':3,'minimumTradeSize':'1'},{'name':'USD_CAD','type':'CURRENCY','displayName':'USD/CAD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'HKD_JPY','type':'CURRENCY','displayName':'HKD/JPY','displayPrecision':5,'minimumTradeSize':'1'},{'name':'NZD_USD','type':'CURRENCY','displayName':'NZD/USD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_JPY','type':'CURRENCY','displayName':'USD/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'EUR_TRY','type':'CURRENCY','displayName':'EUR/TRY','displayPrecision':5,'minimumTradeSize':'1'},{'name':'CHF_ZAR','type':'CURRENCY','displayName':'CHF/ZAR','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_HKD','type':'CURRENCY','displayName':'GBP/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'ZAR_JPY','type':'CURRENCY','displayName':'ZAR/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'CHF_JPY','type':'CURRENCY','displayName':'CHF/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'EUR_SEK','type':'CURRENCY','displayName':'EUR/SEK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_SGD','type':'CURRENCY','displayName':'USD/SGD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_THB','type':'CURRENCY','displayName':'USD/THB','displayPrecision':3,'minimumTradeSize':'1'},{'name':'GBP_CHF','type':'CURRENCY','displayName':'GBP/CHF','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_SGD','type':'CURRENCY','displayName':'EUR/SGD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_INR','type':'CURRENCY','displayName':'USD/INR','displayPrecision':3,'minimumTradeSize':'1'},{'name':'AUD_CHF','type':'CURRENCY','displayName':'AUD/CHF','displayPrecision':5,'minimumTradeSize':'1'},{'name':'NZD_CAD','type':'CURRENCY','displayName':'NZD/CAD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'CHF_HKD','type':'CURRENCY','displayName':'CHF/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'SGD_HKD','type':'CURRENCY','displayName':'SGD/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'CAD_JPY','type':'CURRENCY','displayName':'CAD/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'NZD_SGD','type':'CURRENCY','displayName':'NZD/SGD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'CAD_HKD','type':'CURRENCY','displayName':'CAD/HKD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_NOK','type':'CURRENCY','displayName':'EUR/NOK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_SAR','type':'CURRENCY','displayName':'USD/SAR','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_CAD','type':'CURRENCY','displayName':'GBP/CAD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_HUF','type':'CURRENCY','displayName':'USD/HUF','displayPrecision':3,'minimumTradeSize':'1'},{'name':'GBP_AUD','type':'CURRENCY','displayName':'GBP/AUD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_PLN','type':'CURRENCY','displayName':'USD/PLN','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_USD','type':'CURRENCY','displayName':'GBP/USD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_MXN','type':'CURRENCY','displayName':'USD/MXN','displayPrecision':5,'minimumTradeSize':'1'},{'name':'AUD_JPY','type':'CURRENCY','displayName':'AUD/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'EUR_CHF','type':'CURRENCY','displayName':'EUR/CHF','displayPrecision':5,'minimumTradeSize':'1'},{'name':'AUD_SGD','type':'CURRENCY','displayName':'AUD/SGD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_CZK','type':'CURRENCY','displayName':'EUR/CZK','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_ZAR','type':'CURRENCY','displayName':'GBP/ZAR','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_USD','type':'CURRENCY','displayName':'EUR/USD','displayPrecision':5,'minimumTradeSize':'1'},{'name':'EUR_ZAR','type':'CURRENCY','displayName':'EUR/ZAR','displayPrecision':5,'tradeUnitsPrecision':0},{'name':'USD_ZAR','type':'CURRENCY','displayName':'USD/ZAR','pipLocation':-4,'displayPrecision':5,'minimumTradeSize':'1'},{'name':'SGD_CHF','type':'CURRENCY','displayName':'SGD/CHF','displayPrecision':5,'minimumTradeSize':'1'},{'name':'USD_CNH','type':'CURRENCY','displayName':'USD/CNH','displayPrecision':5,'minimumTradeSize':'1'},{'name':'GBP_JPY','type':'CURRENCY','displayName':'GBP/JPY','displayPrecision':3,'minimumTradeSize':'1'},{'name':'USD_TRY','type':'CURRENCY','displayName':'USD/TRY','displayPrecision':5,'minimumTradeSize':'1'}],'lastTransactionID':'3'}";
            // Converts the single-quoted literal into double-quoted JSON before parsing.
            divise = divise.Replace("'", "\"");
            try
            {
                jObject = JObject.Parse(divise);
            }
            catch (Exception)
            {
                //Exception has occured

            }

            string primo = "", secondo = "";

            // The self pair goes in first with no JSON token, so it takes the defaults; for "EUR"
            // it gets key "EUR_EUR", DivisaDiRiferimento true and Index 1.
            AggiungiDivisa(null, divisaRiferimento, divisaRiferimento, false);

            foreach (var item in jObject["instruments"])
            {
                // Splits "USD_CHF" into "USD" and "CHF"; each instrument name in the literal has
                // exactly two parts.
                string[] splits = item.Value<string>("name").Split("_".ToCharArray());
                if (splits.Count() == 2)
                {
                    primo = splits.ElementAt(0);
                    secondo = splits.ElementAt(1);
                }

                if (divisaRiferimento.ToLower() == primo.ToLower())
                {
                    // The reference is the first code: for "EUR", "EUR_GBP" becomes key "EUR_GBP",
                    // not inverted.
                    AggiungiDivisa(item, divisaRiferimento, secondo, false);
                }
                if (divisaRiferimento.ToLower() == secondo.ToLower())
                {
                    // The reference is the second code: for "GBP", "EUR_GBP" becomes key "GBP_EUR"
                    // with IsInverted true, while DisplayName stays "EUR/GBP" from the token.
                    AggiungiDivisa(item, divisaRiferimento, primo, true);
                }
            }

            // Sorting happens after all indices are assigned, so Index records insertion order,
            // while GetIndexFromCodice returns the position in this sorted list.
            diviseList = diviseList.OrderBy(o => o.Zone).ThenBy(o => o.DivisaA).ToList();
        }

        //Metodo di aggiunta nuovo elemento alla lista
        void AggiungiDivisa(JToken jToken, string divisaDa, string divisaA, bool isInverted)
        {
            // The key puts the reference first, whatever the instrument's own order.
            string key = divisaDa + "_" + divisaA;
            // Case-insensitive catalogue match on the target code; null for codes the catalogue
            // lacks, such as CZK or DKK.
            var di = diviseAvailable.Where(d => d.Codice.ToLower() == divisaA.ToLower()).FirstOrDefault();

            // A key already present is skipped without touching the counter, so Index values stay
            // consecutive.
            if (diviseList.Where(d => d.Key == key).Count() == 0)
            {
                index++;
                // Without a token (the self pair) the display name is the key, minimum trade size
                // "1", precision 4 and type "CURRENCY"; without a catalogue entry, description and
                // flag are empty and the zone is Altri.
                DivisaEnt divis = new DivisaEnt()
                {
                    Key = key,
                    DisplayName = jToken != null ? jToken.Value<string>("displayName") : key,
                    MinTradeSize = jToken != null ? jToken.Value<string>("minimumTradeSize") : "1",
                    Precision = jToken != null ? jToken.Value<int>("displayPrecision") : 4,
                    Type = jToken != null ? jToken.Value<string>("type") : "CURRENCY",
                    DivisaDa = divisaDa,
                    DivisaA = divisaA,
                    IsInverted = isInverted,
                    Index = index,
                    DivisaDiRiferimento = (divisaDa == divisaA),
                    Description = di != null ? di.Descrizione : "",
                    Flag = di != null ? di.Immagine : "",
                    Zone = (di != null) ? di.Zona : ZonaEnum.Altri
                };

                divis.Index = index;

                diviseList.Add(divis);
            }
        }

        /// <summary>
        /// Returns the list instance itself, not a copy.
        /// </summary>
        public IList<DivisaEnt> GetDivise { get { return diviseList; } }

        /// <summary>
        /// First pair whose target code equals value exactly, case-sensitively; the reference code
        /// finds the self pair; null when nothing matches.
        /// </summary>
        public DivisaEnt GetElementFromCodice(string value)
        {
            return GetDivise.Where(d => d.DivisaA == value).FirstOrDefault();
        }

        /// <summary>
        /// Zero-based position in the sorted list of the first pair with that target code, or -1;
        /// this is not the DivisaEnt.Index value.
        /// </summary>
        public int GetIndexFromCodice(string codice)
        {
            int index = 0;
            foreach (var item in GetDivise)
            {
                if (item.DivisaA == codice)
                    return index;
                index++;
            }
            return -1;
        }

    }

}
