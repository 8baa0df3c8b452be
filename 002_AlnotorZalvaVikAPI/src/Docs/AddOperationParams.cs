/*
 * Rewrites the Swagger description of operations whose id starts with "OperationsV1_Post". It
 * drops the generated "InvokeOperation" and "entity" parameters. In their place it adds one
 * required body parameter whose schema has a property for each input of the matching warehouse
 * operation. It also sets the first response's schema from that operation's return fields. The
 * operation is found through the second '/'-separated part of the first tag. Fields with a
 * ValueTemplate are left out, and names get a lowercase first letter.
 */
using Alnotor.Collections;
using Alnotor.ZalvaVik.AggregationCache;
using Alnotor.Warehouse;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Description;

namespace Alnotor.ZalvaVik.API.Docs
{
	internal class AddOperationParams : Swashbuckle.Swagger.IOperationFilter
	{
		public void Apply(Swashbuckle.Swagger.Operation operation, Swashbuckle.Swagger.SchemaRegistry schemaRegistry, ApiDescription apiDescription)
		{
			if (!operation.operationId.StartsWith("OperationsV1_Post")) return;

			if (operation.parameters == null)
			{
				operation.parameters = new List<Swashbuckle.Swagger.Parameter>();
			}
						
			foreach (var p in operation.parameters.Where(x => x.name == "InvokeOperation" || x.name == "entity").ToList())
			{
				operation.parameters.Remove(p);
			}
			
			//ref of operation from path
			var opsRef = operation.tags[0].Split('/')[1];

			// The lookup key is the part after the first '/' in the first tag. For example, a tag
			// "Operations/Stock" gives "Stock". Tags with no '/' would throw at the Split index
			// above.
			var op = Alnotor.Warehouse.Environment.Operations.FindByUni(opsRef);

			var parameterSchame = new Swashbuckle.Swagger.Schema();
			parameterSchame.properties = new Dictionary<string, Swashbuckle.Swagger.Schema>();
			foreach (var item in op.Parameters)
			{
				if (item != null && String.IsNullOrEmpty(item.ValueTemplate)) // skip system parameters
				{
					var propName = ToLowerFirstChar(item.Uni);
					// The key check runs after lowercasing. Two items such as "Qty" and "qty" both
					// become "qty", and only the first one is kept.
					if (!parameterSchame.properties.ContainsKey(propName))
					{
						var sch = schemaRegistry.GetOrRegister(item.FieldNativeType, null);
						sch.description = item.Comment;
						parameterSchame.properties.Add(propName, sch);
					}
				}
			}

			// The return fields are filtered and named the same way as the input parameters above,
			// so request and response properties follow one naming rule.
			var returnsSchame = new Swashbuckle.Swagger.Schema();
			returnsSchame.properties = new Dictionary<string, Swashbuckle.Swagger.Schema>();
			foreach (var item in op.Returns)
			{
				if (item != null && String.IsNullOrEmpty(item.ValueTemplate)) // skip system parameters
				{
					var propName = ToLowerFirstChar(item.Uni);
					if (!returnsSchame.properties.ContainsKey(propName))
					{
						var sch = schemaRegistry.GetOrRegister(item.FieldNativeType, null);
						sch.description = item.Comment;
						returnsSchame.properties.Add(propName, sch);
					}
				}
			}
			
			// Adding the parameters
			operation.parameters.Add(
				new Swashbuckle.Swagger.Parameter()
				{
					name = "InvokeOperation",
					@in = "body",
					required = true,
					schema = parameterSchame,
					description = "The entity to put"
				});
			// Only the first response entry receives the returns schema. The responses collection
			// must already hold at least one entry, or First throws.
			operation.responses.First().Value.schema = returnsSchame;

		}

		/// <summary>
		/// Lowercases only the first character. "Quantity" becomes "quantity", a single character
		/// such as "Q" goes through ToLower and becomes "q", and null or empty input is returned
		/// unchanged.
		/// </summary>
		private string ToLowerFirstChar(string line)
		{
			if (!string.IsNullOrEmpty(line))
			{
				if (line.Length > 1)
				{
					return Char.ToLowerInvariant(line[0]) + line.Substring(1);
				}
				else return line.ToLower();
			}
			return line;
		}
	}
}
