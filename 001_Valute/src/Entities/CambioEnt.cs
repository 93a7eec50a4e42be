/*
 * One exchange rate: currency code, date and decimal value.
 */
using System;

namespace Valute.Entities
{
    public class CambioEnt
    {
        public string Codice { get; set; }
        public DateTime Data { get; set; }
        public decimal Valore { get; set; }

        public CambioEnt() { }
    }
}
