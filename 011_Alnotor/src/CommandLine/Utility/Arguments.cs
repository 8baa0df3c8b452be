using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace CommandLine.Utility 
{
	/// <summary>
	/// Class to load and analyze command line parameters.
	/// </summary>
	public class Arguments
	{
		// Variables
		private StringDictionary Parameters;

		// Class Constructor
		public Arguments(string[] Args) 
		{
			Parameters = new StringDictionary();
			Regex Spliter = new Regex(@"^-{1,2}|^/|=|:",
				RegexOptions.IgnoreCase|RegexOptions.Compiled);

			Regex Remover = new Regex(@"^['""]?(.*?)['""]?$",
				RegexOptions.IgnoreCase|RegexOptions.Compiled);

			string Parameter = null;
			string[] Parts;

			// Valid parameters forms:
			// {-,/,--}param{ ,=,:}((",')value(",'))
			// Examples: 
			// -param1 value1 --param2 /param3:"Test-:-work" 
			//   /param4=happy -param5 '--=nice=--'

			foreach (string Txt in Args) 
			{
				// Look for new parameters (-,/ or --), Look for a value and remove the quotes.
				if (Parameter != null && !Regex.IsMatch(Txt, @"^(-{1,2}|/)"))
					Parts = new string[] { Txt };
				else
					Parts = Spliter.Split(Txt, 3);
				switch (Parts.Length)
				{
					case 1:
						if (Parameter != null) 
						{
							if (!Parameters.ContainsKey(Parameter)) 
							{
								Parts[0] = Remover.Replace(Parts[0], "$1");
								Parameters.Add(Parameter, Parts[0]);
							}
							Parameter = null;
						}
						break;
					case 2:
						// something may be wrong with the previous parameter
						if (Parameter != null)
							if (!Parameters.ContainsKey(Parameter))
								Parameters.Add(Parameter, "true");
						Parameter = Parts[1];
						break;
					case 3:
						// something may be wrong with the previous parameter
						if (Parameter != null)
							if (!Parameters.ContainsKey(Parameter))
								Parameters.Add(Parameter, "true");
						Parameter = Parts[1];
						// Remove possible enclosing characters (",')
						if (!Parameters.ContainsKey(Parameter))
						{
							Parts[2] = Remover.Replace(Parts[2], "$1");
							Parameters.Add(Parameter, Parts[2]);
						}
						Parameter = null;
						break;
				}
			}
			// In case some parameter has missed
			if (Parameter != null)
				if(!Parameters.ContainsKey(Parameter)) 
					Parameters.Add(Parameter, "true");
		}

		// Retrieve a parameter value if it exists (enhanced method)
		public string this [string Param] 
		{
			get 
			{
				if (Parameters.ContainsKey(Param)) 
					return Parameters[Param];
				else
					return "";
			}
		}

		public bool GetBoolean(string param)
		{
			if (this[param].ToLower() == "true")
				return true;
			else
				return false;
		}
	}

    public class ZalvaVikArguments : Arguments
    {
        public ZalvaVikArguments(string[] Args) : base(Args){}

        public bool AllowMultipleClients
        {
            get { return GetBoolean("AllowMultipleClients"); }
        }

        public string WorkingDocumentsFolder
        {
            get { return this["WorkingDocumentsFolder"]; }
        }

        public string AutoLoginUserId
        {
            get { return this["AutoLoginUserId"]; }
        }

        public string AuthLogin
        {
            get { return this["AuthLogin"]; }
        }

        public string AuthPassword
        {
            get { return this["AuthPassword"]; }
        }

        public string AutoStartAppId
        {
            get { return this["AutoStartAppId"]; }
        }

        public bool RandomDeviceId
        {
            get { return GetBoolean("RandomDeviceId"); }
        }

        public bool NotTopMost
        {
            get { return GetBoolean("NotTopMost"); }
        }

        public bool AutoCloseMessageBox
        {
            get { return GetBoolean("AutoCloseMessageBox"); }
        }

    }
}
