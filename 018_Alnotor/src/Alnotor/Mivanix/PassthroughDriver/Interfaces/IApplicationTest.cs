/*
 * Interface carrying a fixed COM GUID that declares a single method taking a message string.
 */
using System;
using System.Runtime.InteropServices;

namespace Alnotor.Mivanix.PassthroughDriver.Interfaces
{

    // Interface w/declared OLE Automation types
    [Guid("01D10028-A89D-47ee-8048-C2745DD4BE60")]
    public interface IApplicationTest
    {
        void ShowMessage(String mymessage);
    }

}
