using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Valute.Entities;

namespace Valute.Services
{
    /// <summary>
    /// The IWebService interface.
    /// </summary>
    public interface IWebService
    {
        //Cambi
        Task<IList<CambioEnt>> GetCambiAttuali(string cambioDiRifrerimento, IList<string> symbols);

        //Storico
        Task<IList<CambioEnt>> GetStoricoCambio(DateTime dataDa, DateTime dataA, string symbolFrom, string symbolTo);

        //Cambio singolo
        Task<Decimal?> GetSingoloCambio(string divisaDa, string divisaA);

    }
}
