/*
 * Test double for the signing interface. The string SignAuthData always throws a
 * MarkirovkaException that imitates a missing certificate. The string SignDocument echoes its
 * inputs, so ("abc", "T1") gives "SignDocument_abc_T1". Both byte-array overloads throw
 * NotImplementedException.
 */
using Alnotor.Markirovka;
using Alnotor.Markirovka.ISMP.Security;
using System;

namespace Alnotor.ExtensionServer.Security
{
    public class MockISMPSecurity : IISMPSecurity
    {
        public string SignAuthData(string data, string certificateThumb)
        {
            throw new MarkirovkaException("должен не найти сертификат");
        }

        public byte[] SignAuthData(byte[] data, string certificateThumb)
        {
            throw new NotImplementedException();
        }

        public string SignDocument(string document, string certificateThumb)
        {
            return "SignDocument_" + document + "_" + certificateThumb;
        }

        public string SignDocument(byte[] document, string certificateThumb)
        {
            throw new NotImplementedException();
        }
    }

}
