namespace Rendatro.Streaming
{
	/// <summary>
	/// Kod stanu po wykonaniu szeregu poleceń.
	/// </summary>
	public enum ContextState : int
	{
		/// <summary>
		/// Nieokreślenie.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Odpowiedź otrzymana.
		/// </summary>
		RespondExist = 1,

		/// <summary>
		/// Nie otrzymano odpowiedzi.
		/// </summary>
		RespondTimeout = -1,

		/// <summary>
		/// Błąd protokołu.
		/// </summary>
		CommError = -2,

		/// <summary>
		/// Zajęty wykonywaniem innego polecenia.
		/// </summary>
		CommBusy = -3,

		/// <summary>
		/// Failure codes are negative, zero means no state, and positive means a reply arrived.
		/// </summary>
		CommDisconnected = -4
	}
}
