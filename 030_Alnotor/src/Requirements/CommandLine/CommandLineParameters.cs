/*
 * Holds the result of command-line parsing: option flags, the chosen startup mode, free-form
 * key/value parameters and validation errors, which the parser fills in and then validates.
 */
using System.Collections.Generic;

namespace Alnotor.Requirements.CommandLine {
    public class CommandLineParameters {
        public CommandLineParameters() {
            Errors = new List<string>();
            Params = new Dictionary<string, string>();
        }
        private bool _help;
        public bool Help {
            set { _help = value; }
            // Reads true whenever Errors has any entry, even if no help switch was given, so a
            // failed validation shows up as a help request.
            get {
                // then override to help
                return (_help || Errors.Count > 0);
            }
        }
        public Dictionary<string, string> Params { get; set; }
        public IList<string> Errors { get; set;}
        public StartupType StartupType { get; set; }

        public bool Silent { get; set; }
        public bool Topmost { get; set; }

        public bool IsFromTemp { get; set; }

        public bool ValidateProgramDataBasicFolders { get; set; }

        public bool FixFolder { get; set; }

        public bool SetRegistryRights { get; set; }
    }
}
