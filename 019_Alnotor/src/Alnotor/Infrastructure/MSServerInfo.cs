using System;
using System.Collections.Generic;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Главный сервер, найденный в сети.
    /// </summary>
    public class MSServerInfo
    {
        public string Address { get; set; }

        public override string ToString()
        {
            return Address;
        }
    }

    public class MSServerInfoList : List<MSServerInfo>
    {
    }
}
