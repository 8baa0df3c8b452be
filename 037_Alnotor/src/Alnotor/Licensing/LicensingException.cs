using System;

namespace Alnotor.Licensing
{
    public class LicensingException : Exception
    {
        public LicensingException(string message)
            : base(message)
        {
        }
    }
}
