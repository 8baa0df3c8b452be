/*
 * Turns the program's argument array into a CommandLineParameters object, then checks that the
 * chosen startup mode has its required key/value parameters. Parse walks the arguments once: known
 * switches set flags or the startup type, and anything else lands in Params. validate runs last,
 * so it sees the final startup type. Missing parameters are recorded as translated error strings
 * rather than thrown, and those errors make Help read true. GetHelp builds the usage text
 * separately.
 */
using System;
using System.Text;

namespace Alnotor.Requirements.CommandLine {
    internal class CommandLineParser {

        /// <summary>
        /// Matching is exact and case-sensitive, and null or empty entries are skipped. Each switch
        /// that sets StartupType overwrites the previous one, so the last mode switch wins: "/c /r"
        /// ends as Console. An empty array returns the defaults without running validation; args
        /// itself must not be null.
        /// </summary>
        public static CommandLineParameters Parse(string[] args) {
            CommandLineParameters param = new CommandLineParameters();

            if (args.Length == 0) {
                return param;
            }

            for (int i = 0; i < args.Length; i++) {
                var currArg = args[i];
                if (String.IsNullOrEmpty(currArg)) {
                    continue;
                }
                switch (currArg) {
                    case "/validate_common_folders":
                        param.ValidateProgramDataBasicFolders = true;
                        param.StartupType = StartupType.Console;
                        continue;

                    case "/fixfolder":
                        param.FixFolder = true;
                        param.StartupType = StartupType.Console;
                        continue;
                    case "/temp":
                        param.StartupType = StartupType.Console;
                        param.IsFromTemp = true;
                        continue;
                    case "/set_registry_rights":
                        param.StartupType = StartupType.RegistryRights;
                        continue;
                    case "/set_folder_rights":
                        param.StartupType = StartupType.FolderRights;
                        continue;
                    case "/help":
                    case "/h":
                        param.Help = true;
                        continue;
                    case "/topmost":
                        param.Topmost = true;
                        continue;
                    case "/cert":
                    case "/c":
                        param.StartupType = StartupType.Certificate;
                        continue;
                    case "/s":
                    case "/silent":
                        param.Silent = true;
                        continue;
                    case "/r":
                    case "/run":
                        param.StartupType = StartupType.Console;
                        continue;
                    case "/certinstall":
                        param.StartupType = StartupType.CertInstall;
                        continue;
                    case "/savecertpintocontext":
                        param.StartupType = StartupType.SaveCertPinToContext;
                        continue;
                    case "/registry_onec_and_fix":
                        param.StartupType = StartupType.RegistryOneCAndFix;
                        continue;
                    // Any other argument becomes a Params entry, and a repeated key keeps its last
                    // value.
                    default:
                        if( currArg.Contains("=")) {
                            int idx = currArg.IndexOf("=");
                            var spl1 = currArg.StartsWith("/");
                            // For "/port=80", idx is 5 and the leading slash is dropped, so key is
                            // Substring(1, 4) = "port"; "port=80" gives idx 4 and Substring(0, 4).
                            // Only the first "=" splits, so the value may contain further "="
                            // signs.
                            string key = currArg.Substring(spl1?1:0, spl1? idx-1 : idx);
                            // Takes everything after the first "=": for "/port=80" that is
                            // Substring(6, 2) = "80", and "key=" yields an empty value.
                            string value = currArg.Substring(idx+1, currArg.Length - idx-1);
                            param.Params[key] = value;
                            // These keys are compared after the slash is removed, so
                            // "/setfirewallrule=x" and "setfirewallrule=x" both select the mode,
                            // and the value is still stored.
                            if(key == "setfirewallrule") {
                                param.StartupType = StartupType.SetFirewallRule;
                            }
                            if (key == "removefirewallrule") {
                                param.StartupType = StartupType.RemoveFirewallRule;
                            }
                        } else {
                            // A bare unknown argument is kept as a key with an empty value, so
                            // ContainsKey checks still see it.
                            param.Params[currArg] = string.Empty;
                        }
                        break;
                        
                }
            }
            // Must come after the loop, because a later switch can change the startup type and
            // later pairs can supply the required keys.
            validate(param);
            return param;

        }

        /// <summary>
        /// Only Certificate and FolderRights have required keys, and only their presence is
        /// checked, not their values; every other startup type passes without errors.
        /// </summary>
        static void validate(CommandLineParameters param) {
            switch(param.StartupType) {
                case Alnotor.Requirements.StartupType.Certificate: {
                    if (!param.Params.ContainsKey("port") || !param.Params.ContainsKey("app")) {
                        param.Errors.Add(MultiLang.TR.Translate((object)"ARv_ag-28", "Invalid number of parameters!"));
                    }
                    break;
                }
                case StartupType.FolderRights: {
                        if (!param.Params.ContainsKey("folder") || !param.Params.ContainsKey("sddl")) {
                            param.Errors.Add(MultiLang.TR.Translate((object)"ARv_ag-28", "Invalid number of parameters!"));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Lines are joined with Environment.NewLine and end without a trailing newline. The usage
        /// examples are appended as literal text, while the other lines go through the translator
        /// with a key and English text.
        /// </summary>
        public static string GetHelp() {
            StringBuilder sb = new StringBuilder();

            sb.Append(MultiLang.TR.Translate((object)"ARv_dg-29", "Alnotor.Requirements Version 1.0  Alnotor 2019"));
            sb.Append(Environment.NewLine);
            sb.Append(MultiLang.TR.Translate((object)"ARv_eg-30", "/h(/help)   - Help"));
            sb.Append(Environment.NewLine);
            sb.Append(MultiLang.TR.Translate((object)"ARv_fA-31", "/topmost   - Top of the screen"));
            sb.Append(Environment.NewLine);
            sb.Append(MultiLang.TR.Translate((object)"ARv_fA-32", "/c(/cert)   - Certificate creator"));
            sb.Append(Environment.NewLine);
            sb.Append(MultiLang.TR.Translate((object)"ARv_fg-33", "/r(/run)   - Console run"));
            sb.Append(Environment.NewLine);
            sb.Append(MultiLang.TR.Translate((object)"ARv_fw-34", "/s(/silent)   - Run silent(only for console run) all bases"));

            sb.Append(Environment.NewLine);
            sb.Append(MultiLang.TR.Translate((object)"ARv_gQ-35", "usage:"));
            sb.Append(Environment.NewLine);
            sb.Append("Alnotor.Requirements /c port=<port> app=<app guid>");
            sb.Append(Environment.NewLine);
            sb.Append("Alnotor.Requirements /r");
            sb.Append(Environment.NewLine);
            sb.Append("Alnotor.Requirements /r app=<app guid>");

            return sb.ToString();
        }
    }
}
