/*
 * Supplies an SQLite connection through Get; opening and sharing it is left to implementations.
 */
using Xamarin.Essentials;
using SQLite;

namespace PriteTec.Core.Clients
{
	public interface IDatabaseClient
	{
		#region Methods

		SQLiteConnection Get();

		#endregion Methods
	}
}
