using GalaSoft.MvvmLight;

namespace Valute
{
    /// <summary>
    /// One row of the rates list: a currency against the reference, or a header row
    /// (Intestazione) that opens a group.
    /// </summary>
    public class CambioItem : ObservableObject
    {
        private decimal? _valore;

        public bool Intestazione { get; set; }
        public string DivisaA { get; set; }
        public string Testo { get; set; }
        public string DisplayName { get; set; }
        public string Flag { get; set; }
        public bool Preferito { get; set; }

        public decimal? Valore
        {
            get { return _valore; }
            set { Set(ref _valore, value); }
        }

        public bool IsDivisa
        {
            get { return !Intestazione; }
        }

        public bool IsAggiungibile
        {
            get { return !Intestazione && !Preferito; }
        }
    }
}
