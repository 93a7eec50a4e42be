using System;

namespace Valute.Services
{
    /// <summary>
    /// Progress of a download: Progr of Totale bytes, for the request named by Tag.
    /// </summary>
    public class DownloadProgressEventArgs : EventArgs
    {
        public int Progr { get; set; }
        public int Totale { get; set; }
        public string Tag { get; set; }
    }
}
