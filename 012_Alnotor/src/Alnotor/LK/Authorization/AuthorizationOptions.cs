/*
 * Turns the loaded common config into the authorization address: an empty setting falls back to
 * the built-in production address, and a set value is kept only if it parses as a URI, while a
 * missing config or an unparsable value is logged and ends in an exception.
 */
using System;
using System.Windows;
using Alnotor.Common.AppSettings;
using MultiLang;

namespace Alnotor.LK.Authorization
{
    public class AuthorizationOptions
    {
        /// <summary>
        /// Used only to name the config file in error messages.
        /// </summary>
        private const string APPSETTINGS_FILE_NAME = "common.config";
        public string LKAuthUrl { get; set; }

        // PROD
        private const string PROD_LK_AUTHORIZATION_URL = "https://account.example/auth-new/cloud/";

        public AuthorizationOptions(CommonConfig commonConfig)
        {
            if (commonConfig != null)
            {
                // Both null and empty settings take the default.
                if (string.IsNullOrEmpty(commonConfig.LKAuthUrl))
                {
                    LKAuthUrl = PROD_LK_AUTHORIZATION_URL;
                }
                else
                {
                    try
                    {
                        // The Uri constructor throws for a malformed or relative address; the
                        // parsed object is discarded, so this only validates and the original
                        // string is stored unchanged.
                        var uri = new Uri(commonConfig.LKAuthUrl);
                        LKAuthUrl = commonConfig.LKAuthUrl;
                    }
                    catch (Exception e)
                    {
                        Log.Write(
                            string.Format(
                                TR.Translate("LKAuthOpt-1", "Address {0} from {1} is not valid."), 
                                commonConfig.LKAuthUrl, 
                                APPSETTINGS_FILE_NAME
                                ), 
                            e
                            );
                        // The modal box blocks until dismissed, so the exception below reaches the
                        // caller only after the user has seen the message.
                        _ = System.Windows.MessageBox.Show(
                            string.Format(
                                TR.Translate("LKAuthOpt-1", "Address {0} from {1} is not valid."),
                                commonConfig.LKAuthUrl,
                                APPSETTINGS_FILE_NAME
                                ),
                            TR.Translate("LKAuthOpt-3", "Url for authorization in the personal account"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                        throw e;
                    }
                }
            }
            else
            {
                Log.Write(
                    TR.Translate("LKAuthOpt-2", "Common config was not loaded.")
                    );
                throw new ArgumentNullException(nameof(commonConfig));
            }
        }
    }
}
