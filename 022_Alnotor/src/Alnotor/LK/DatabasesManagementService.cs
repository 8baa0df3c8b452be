/*
 * Sends database records to a remote account API as JSON in HTTP POST requests. One endpoint
 * handles create-or-change and another handles deletion. Each call first reads the bearer token
 * through LKConnectionSettings, and with no token it logs at Info level and sends nothing. A bad
 * status code is only logged, never thrown, while an exception from the send itself reaches the
 * caller. The combined method creates the new record before it deletes the old one.
 */
using Alnotor.LK.Models;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Text;
using MultiLang;

namespace Alnotor.LK
{
	public class DatabasesManagementService : IDatabasesManagementService
	{
		/// <summary>
		/// These are relative paths, resolved against the base address set in the constructor.
		/// </summary>
		private const string CREATE_OR_CHANGE_DATABASE_ENDPOINT = "info/";
		private const string DELETE_DATABASE_ENDPOINT = "deleted/";
		/// <summary>
		/// One client serves each instance, and its default Authorization header is overwritten
		/// before every request.
		/// </summary>
		private HttpClient _client;

		public DatabasesManagementService(LKApiOptions lkApiOptions)
		{
			_client = new HttpClient
			{
				BaseAddress = lkApiOptions.LKAddress
			};
		}
		
		public async Task CreateOrChangeDatabase(DatabaseDTO databaseInfo)
		{
			string token = LKConnectionSettings.GetUserToken();
			// An empty token means the file was missing, could not be parsed or held no token.
			if (!string.IsNullOrEmpty(token))
			{
				_client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

				var data = new StringContent(JsonConvert.SerializeObject(databaseInfo), Encoding.UTF8, "application/json");
				var request = new HttpRequestMessage(HttpMethod.Post, CREATE_OR_CHANGE_DATABASE_ENDPOINT) { Content = data };

				var response = await _client.SendAsync(request);

				var responseInfo = Regex.Unescape(await response.Content.ReadAsStringAsync());

				// Only 200 counts as success, so any other status, including other 2xx codes, is
				// logged with the database name and ID.
				if (response.StatusCode != System.Net.HttpStatusCode.OK)
				{
					Log.Write(string.Format(TR.Translate("ClLkDb-1", "Database named '{0}' with ID '{1}' was not added to personal account. Statuscode - '{2}'."), databaseInfo.DatabaseName, databaseInfo.DatabaseId, response.StatusCode));
				}
			}
			else
			{
				Log.Write(string.Format(TR.Translate("ClLkDb-2", "Database named '{0}' with ID '{1}' was not added to personal account. User is not authorized."), databaseInfo.DatabaseName, databaseInfo.DatabaseId), type: Log.LogType.Info);
			}
		}

		public async Task DeleteDatabase(DatabaseForDeletionDTO databaseInfo)
		{
			string token = LKConnectionSettings.GetUserToken();
			if (!string.IsNullOrEmpty(token))
			{
				_client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

				var data = new StringContent(JsonConvert.SerializeObject(databaseInfo), Encoding.UTF8, "application/json");
				var request = new HttpRequestMessage(HttpMethod.Post, DELETE_DATABASE_ENDPOINT) { Content = data };

				var response = await _client.SendAsync(request);

				var responseInfo = Regex.Unescape(await response.Content.ReadAsStringAsync());

				if (response.StatusCode != System.Net.HttpStatusCode.OK)
				{
					Log.Write(string.Format(TR.Translate("ClLkDb-3", "Database with ID '{0}' was not deleted from personal account. Statuscode - '{1}'."), databaseInfo.DatabaseId, response.StatusCode));
				}
			}
			else
			{
				Log.Write(string.Format(TR.Translate("ClLkDb-4", "Database with ID '{0}' was not deleted from personal account. User is not authorized."), databaseInfo.DatabaseId), type: Log.LogType.Info);
			}
		}

		public async Task ChangeDatabaseIfIdIsNew(DatabaseForDeletionDTO oldDatabaseInfo, DatabaseDTO newDatabaseInfo)
		{
			// A non-200 create is only logged, so the delete still runs. An exception from the
			// create skips the delete.
			await CreateOrChangeDatabase(newDatabaseInfo);
			await DeleteDatabase(oldDatabaseInfo);
		}
	}
}
