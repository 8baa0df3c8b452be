using Alnotor.LK.Models;
using System.Threading.Tasks;

namespace Alnotor.LK
{
	/// <summary>
	/// Provides methods for interacting with personal account
	/// </summary>
	public interface IDatabasesManagementService
	{
		/// <summary>
		/// Creates or modifies database in personal account
		/// </summary>
		/// <param name="databaseInfo">DatabaseDTO databaseInfo</param>
		/// <returns></returns>
		Task CreateOrChangeDatabase(DatabaseDTO databaseInfo);

		/// <summary>
		/// Deletes database in personal account
		/// </summary>
		/// <param name="databaseInfo">DatabaseForDeletionDTO databaseInfo</param>
		/// <returns></returns>
		Task DeleteDatabase(DatabaseForDeletionDTO databaseInfo);

		/// <summary>
		/// Creates or updates the new database in personal account, then deletes the old one.
		/// </summary>
		/// <param name="oldDatabaseInfo">Old database</param>
		/// <param name="newDatabaseInfo">New database</param>
		/// <returns></returns>
		Task ChangeDatabaseIfIdIsNew(DatabaseForDeletionDTO oldDatabaseInfo, DatabaseDTO newDatabaseInfo);
	}
}
