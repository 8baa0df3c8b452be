/*
 * Removes the "oDataQueryOptions" parameter from the generated Swagger description of any
 * operation whose id starts with "OperationsV1_InvokePost". A null parameter list is first
 * replaced with an empty one, so the removal loop always has a list to work on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Description;

namespace Alnotor.ZalvaVik.API.Docs
{
	internal class AddODataToOperation : Swashbuckle.Swagger.IOperationFilter
	{
		public void Apply(Swashbuckle.Swagger.Operation operation, Swashbuckle.Swagger.SchemaRegistry schemaRegistry, ApiDescription apiDescription)
		{
			if (!operation.operationId.StartsWith("OperationsV1_InvokePost")) return;

			if (operation.parameters == null)
			{
				operation.parameters = new List<Swashbuckle.Swagger.Parameter>();
			}

			// Exclude OData from swagger
			foreach (var p in operation.parameters.Where(x => x.name == "oDataQueryOptions").ToList())
			{
				// The matches are copied by ToList before the loop, so removing items from
				// operation.parameters inside it does not disturb the enumeration.
				operation.parameters.Remove(p);
			}
		}
	}
}
