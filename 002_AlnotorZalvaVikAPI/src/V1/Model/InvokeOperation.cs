/*
 * Open field bag for operation inputs and outputs; OperationName defaults to a new GUID string and
 * is hidden from the API explorer.
 */
using System;
using System.Web.Http.Description;
using Alnotor.Common.API;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1.Model
{
    public class InvokeOperation : Expandable
    {
        [ApiExplorerSettings(IgnoreApi = true)]
        [ApiNonSerializable]
        public string OperationName { get; set; } = Guid.NewGuid().ToString();
    }
}
