/*
 * Fills itself at construction with a fixed catalogue of currencies, each with code, English
 * description, flag image name and zone, grouped by zone. DiviseEnt looks entries up by code to
 * decorate its pairs, and the list order feeds the index lookups below, so changing the loading
 * order changes the indices callers get back. Both lookup methods scan linearly and compare codes
 * with exact, case-sensitive equality.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Valute.Entities
{
    public class DiviseAvailable : List<DivisaItem>
    {
        public DiviseAvailable()
        {
            // With an Italian UI culture Europe is loaded before America, otherwise America comes
            // first; Asia, Oceania and Africa follow in both cases, so EUR is at index 0 in
            // Italian and at index 3 elsewhere.
            if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "it")
            {
                CaricaEuropa();
                CaricaAmerica();
            }
            else {
                CaricaAmerica();
                CaricaEuropa();
            }

            CaricaAsia();
            CaricaOceania();
            CaricaAfrica();
        }

        void CaricaEuropa()
        {
            this.Add(new DivisaItem("EUR", "Euro", "Euro_flag.png", ZonaEnum.Europa));
            this.Add(new DivisaItem("CHF", "Swiss franc", "Svizzera_flag.png", ZonaEnum.Europa));
            this.Add(new DivisaItem("GBP", "British pound", "Uk_flag.png", ZonaEnum.Europa));
            this.Add(new DivisaItem("HUF", "Hungarian forint", "Hungary_flag.png", ZonaEnum.Europa));
            this.Add(new DivisaItem("NOK", "Norwegian krone", "Norway_flag.png", ZonaEnum.Europa));
            this.Add(new DivisaItem("PLN", "Polish złoty", "Poland_flag.png", ZonaEnum.Europa));
            this.Add(new DivisaItem("SEK", "Swedish krona/kronor", "Sweden_flag.png", ZonaEnum.Europa));
        }

        void CaricaAmerica()
        {
            this.Add(new DivisaItem("USD", "Dollar", "Usa_flag.png", ZonaEnum.America));
            this.Add(new DivisaItem("CAD", "Canadian dollar", "Canada_flag.png", ZonaEnum.America));
            this.Add(new DivisaItem("MXN", "Mexican peso", "Mexico_flag.png", ZonaEnum.America));
        }

        void CaricaAsia()
        {
            this.Add(new DivisaItem("JPY", "Yen Japanese", "Japan_flag.png", ZonaEnum.Asia));
            this.Add(new DivisaItem("CNY", "Yuan chinese", "China_flag.png", ZonaEnum.Asia));
            this.Add(new DivisaItem("INR", "Indian Rupee", "India_flag.png", ZonaEnum.Asia));
            this.Add(new DivisaItem("TRY", "Turkish Liras", "Turchia_flag.png", ZonaEnum.Asia));
            this.Add(new DivisaItem("HKD", "Hong Kong dollar", "Hong_Kong_flag.png", ZonaEnum.Asia));
            this.Add(new DivisaItem("SGD", "Singapore dollar", "Singapore_flag.png", ZonaEnum.Asia));
        }

        void CaricaOceania()
        {
            this.Add(new DivisaItem("AUD", "Australian Dollar", "Australia_flag.png", ZonaEnum.Oceania));
            this.Add(new DivisaItem("NZD", "New Zealand dollar", "New_Zealand_flag.png", ZonaEnum.Oceania));
        }

        void CaricaAfrica()
        {
            this.Add(new DivisaItem("ZAR", "South Africa Rand", "Sudafrica_flag.png", ZonaEnum.Africa));
        }

        /// <summary>
        /// Returns the first item with exactly that code after writing its zero-based list position
        /// into item.Index, so the shared catalogue item is modified; returns null when no code
        /// matches.
        /// </summary>
        public DivisaItem GetElementFromCodice(string codice)
        {
            int i = 0;
            foreach (var item in this)
            {
                if (item.Codice == codice)
                {
                    item.Index = i;
                    return item;
                }
                i++;
            }
            return null;
        }

        /// <summary>
        /// Same scan without side effects: the zero-based position of the first match, or -1 if
        /// absent, e.g. "USD" is 0 outside Italian culture.
        /// </summary>
        public int GetIndexFromCodice(string codice)
        {
            int i = 0;
            foreach (var item in this)
            {
                if (item.Codice == codice)
                    return i;
                i++;
            }
            return -1;
        }

    }

}
