/*
 * Works out the account API base address from the common config and falls back to a built-in
 * address when the config leaves it empty. A null config is logged and rejected with
 * ArgumentNullException.
 */
using System;
using Alnotor.Common.AppSettings;
using MultiLang;

namespace Alnotor.LK
{
	public class LKApiOptions
	{
		private const string APPSETTINGS_FILE_NAME = "common.config";
		private const string PROD_LK_ADDRESS = "https://account.example/api/LocalBases/";

		public Uri LKAddress { get; set; }

		public LKApiOptions(CommonConfig commonConfig)
		{
			if (commonConfig != null)
			{
				if (string.IsNullOrEmpty(commonConfig.LKAddress))
				{
					LKAddress = new Uri(PROD_LK_ADDRESS);
				}
				else
				{
					// If the Uri constructor rejects the address, it is logged with the config
					// file name and rethrown, so construction fails.
					try
					{
						LKAddress = new Uri(commonConfig.LKAddress);
					}
					catch (Exception ex)
					{
						Log.Write(string.Format(TR.Translate("ClLkDb-5", "Address {0} from {1} is not valid."), commonConfig.LKAddress, APPSETTINGS_FILE_NAME), ex);
						throw;
					}
				}
			}
			else
			{
				Log.Write(TR.Translate("ClLkDb-6", "Common config was not loaded."));
				throw new ArgumentNullException(nameof(commonConfig));
			}
		}
	}
}
