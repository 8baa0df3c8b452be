using System;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;

namespace Alnotor.Diagnostics.Script
{
    public class TestScript
    {
        static TestScript _instance;
        static string _scriptFileName;

        public static TestScript Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Load();
                }

                return _instance;
            }
        }

        OnActionHandler[] _handlers = new OnActionHandler[0];
        
        TestScript()
        { }

        public OnActionHandler[] Handlers
        {
            get { return _handlers; }
            set { _handlers = value; }
        }

        public void OnActionBegin(string id, string name)
        {
            foreach (var handler in _handlers)
            {
                if (handler.ActionIdOrName == id || handler.ActionIdOrName == name)
                {
                    if (handler.StopCounter > 0 && handler.RunCounter >= handler.StopCounter)
                        break;

                    handler.RunCounter++;
                    CommandExecutorHelper.Instance.Run(handler.SmartScript);
                    
                    break;
                }
            }
        }

        static string GetScriptFileName()
        {
            if (_scriptFileName == null)
            {
                string path = Assembly.GetExecutingAssembly().GetName().CodeBase;

                Uri locationUri = new Uri(path);
                // Convert the path to a regular path.
                path = locationUri.LocalPath;
                if (!String.IsNullOrEmpty(path))
                {
                    path = Path.GetDirectoryName(path);
                }

                _scriptFileName = Path.Combine(path, "TestScript.xml");
            }

            return _scriptFileName;
        }

        public static TestScript Load()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(TestScript));

            if (!File.Exists(GetScriptFileName()))
                return new TestScript();
            try
            {
                using (FileStream fs = new FileStream(GetScriptFileName(), FileMode.Open))
                {
                    return serializer.Deserialize(fs) as TestScript;
                }
            }
            catch
            {
                return new TestScript();
            }
        }

    }

}
