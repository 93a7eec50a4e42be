/*
 * Describes one catalogue currency: code, description, flag image file and zone, all set by the
 * constructor. CodiceDescr joins code and description, e.g. "USD - Dollar"; Index is written by
 * DiviseAvailable.GetElementFromCodice.
 */
using System;

namespace Valute.Entities
{
    public class DivisaItem
    {
        public DivisaItem(string codice, string descrizione, string immagine, ZonaEnum zona)
        {
            Codice = codice;
            Descrizione = descrizione;
            Immagine = immagine;
            Zona = zona;
        }

        public string Codice { get; set; }
        public string Descrizione { get; set; }
        public ZonaEnum Zona { get; set; }

        public int Index { get; set; }

        public string Immagine { get; set; }

        public string CodiceDescr
        {
            get { return Codice + " - " + Descrizione; }
        }

    }
}
