/*
 * The constructor presets data version "0", caching duration "N/D", minimum caching 0 and HTTP
 * calls enabled, while function name, phase, database and table names, async flag, batch code and
 * timeout stay at their type defaults until a caller sets them.
 */
namespace Valute.Entities
{
    /// <summary>
    /// Rappresenta la funzione da invocare al webservice unitamente ai parametri da passare
    /// </summary>
    public class FunzioneApp
    {
        public FunzioneApp()
        {
            DataVersion = "0";
            DurataCaching = "N/D";
            MinDataCaching = 0;
            UtilizzaChiamataHttp = true;
        }

        public string NomeFunzione { get; set; }

        public string NomeFase { get; set; }

        public string AppDb { get; set; }

        public string NomeDb { get; set; }

        public string NomeSoloTabella { get; set; }

        public string NomeTabella { get; set; }

        public bool IsAsync { get; set; }

        public string DurataCaching { get; set; }

        public int MinDataCaching { get; set; }

        public string DataVersion { get; set; }

        public string BatchCode { get; set; }

        public int TimeOutMilliSeconds { get; set; }

        public bool UtilizzaChiamataHttp { get; set; }

    }
}
