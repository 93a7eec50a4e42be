/*
 * Holds one currency pair built by DiviseEnt: key and both codes, display data from the instrument
 * JSON, flag and zone from the catalogue, inversion and reference flags, and a 1-based insertion
 * index.
 */
using System;

namespace Valute.Entities
{
    public class DivisaEnt
    {
        public DivisaEnt()
        {
        }

        public string Key { get; set; }
        public string DivisaDa { get; set; }
        public string DivisaA { get; set; }
        public string Description { get; set; }
        public string Flag { get; set; }
        public ZonaEnum Zone { get; set; }
        public string Type { get; set; }
        public string DisplayName { get; set; }
        public int Precision { get; set; }
        public string MinTradeSize { get; set; }

        public bool IsInverted { get; set; }

        public bool DivisaDiRiferimento { get; set; }

        public int Index { get; set; }

    }
}
