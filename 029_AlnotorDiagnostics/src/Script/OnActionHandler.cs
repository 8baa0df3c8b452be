using System.Xml.Serialization;

namespace Alnotor.Diagnostics.Script
{
    public class OnActionHandler
    {
        string _actionIdOrName;
        string _smartScript;
        int _stopCounter;
        int _runCounter;

        public string ActionIdOrName
        {
            get { return _actionIdOrName; }
            set { _actionIdOrName = value; }
        }

        public string SmartScript
        {
            get { return _smartScript; }
            set { _smartScript = value; }
        }

        public int StopCounter
        {
            get { return _stopCounter; }
            set { _stopCounter = value; }
        }

        public int RunCounter
        {
            get { return _runCounter; }
            set { _runCounter = value; }
        }
    }
}
