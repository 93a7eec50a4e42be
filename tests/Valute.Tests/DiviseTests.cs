/*
 * Checks the currency list built for a USD reference: unique keys, the list order, how each pair
 * is written and rounded, and lookup by code.
 */
using Valute.Entities;
using Xunit;

namespace Valute.Tests
{
    public class DiviseTests
    {
        [Fact]
        public void TheListForABaseHasOneEntryPerCurrencyInZoneOrderWithInvertedPairs()
        {
            var elenco = new DiviseEnt("USD");
            var divise = elenco.GetDivise;

            Assert.Equal(divise.Count, divise.Select(d => d.Key).Distinct().Count());
            // The list must equal itself sorted by zone and then by DivisaA, so it is already kept
            // in that order.
            Assert.Equal(divise.OrderBy(d => d.Zone).ThenBy(d => d.DivisaA).Select(d => d.Key), divise.Select(d => d.Key));

            var euro = elenco.GetElementFromCodice("EUR");
            Assert.True(euro.IsInverted);
            // EUR is quoted as EUR/USD, so its entry is inverted while its key still starts with
            // the base.
            Assert.Equal("USD_EUR", euro.Key);
            Assert.Equal("EUR/USD", euro.DisplayName);
            var yen = elenco.GetElementFromCodice("JPY");
            Assert.False(yen.IsInverted);
            Assert.Equal(3, yen.Precision);
            Assert.True(elenco.GetElementFromCodice("USD").DivisaDiRiferimento);
            Assert.Equal(ZonaEnum.Altri, elenco.GetElementFromCodice("SAR").Zone);
            Assert.Same(yen, divise[elenco.GetIndexFromCodice("JPY")]);
            // An unknown code gives -1 instead of throwing.
            Assert.Equal(-1, elenco.GetIndexFromCodice("XXX"));
        }
    }
}
