namespace Valute
{
	/// <summary>
	/// Restituisce la culture corrente dell'apparato
	/// </summary>
	public interface ILocale
	{
		/// <summary>
		/// Metodo per la lettura della lingua corrente
		/// </summary>
		/// <returns>The apps current culture.</returns>
		string GetCurrent();

		/// <summary>
		/// Metodo per l'inpostazione della lingua
		/// </summary>
		void SetLocale();

    }
}
