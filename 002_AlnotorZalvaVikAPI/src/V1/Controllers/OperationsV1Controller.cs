/*
 * Runs server-hosted, shared operations addressed by name or unique id through an OData POST. Body
 * fields matching the operation's declared parameters are converted to their native types and
 * placed in a new ActionSession; OData $filter, $orderby, $top and $skip options, when given, are
 * translated into session variables too. After OperationAction.Execute succeeds, each declared
 * return field is read back from the session, converted and copied into a fresh InvokeOperation. A
 * failed run becomes an HTTP 400 carrying an OData error body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Query;
using Alnotor.DataCollection;
using Alnotor.Execution;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.ZalvaVik.API.V1.Model;
using Alnotor.Security;
using Alnotor.Warehouse;
using Swashbuckle.Swagger.Annotations;
using ActionResult = Alnotor.Execution.ActionResult;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    [AuthorizationPermit(RoleUserGroup.Administrators, RoleUserGroup.Users)]
    public class OperationsV1Controller : ODataController
    {
        [HttpPost]
        public IHttpActionResult InvokePost(string key, InvokeOperation entity,
            ODataQueryOptions<InvokeOperation> oDataQueryOptions = null)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Name is tried before unique id, so a key that is one operation's name and another's
            // unique id resolves to the named one.
            var operation = Alnotor.Warehouse.Environment.Operations.FindByName(key);
            if (operation == null)
            {
                operation = Alnotor.Warehouse.Environment.Operations.FindByUni(key);
            }
            // Operations that are not server hosted or not shared get the same 404 as unknown
            // keys.
            if (operation == null || !operation.ServerHosted || !operation.Shared)
            {
                return NotFound();
            }

            var session = new ActionSession();

            // Only declared parameters are copied: extra body fields are ignored, and parameters
            // missing from the body stay unset in the session.
            foreach (var fieldInfo in operation.Parameters)
            {
                if (entity != null && entity.Contains(fieldInfo.FieldName))
                {
                    var field = entity.GetField(fieldInfo.FieldName);

                    var nativeType = fieldInfo.FieldNativeType;
                    if (nativeType != null)
                    {
                        // Conversion runs only when the parameter declares a native type;
                        // otherwise the value keeps the type it was deserialized to.
                        field = Convertion.Convert(field, nativeType);
                    }

                    session[fieldInfo.FieldName] = field;
                }
            }

            // Post calls InvokePost without query options, so these translations apply only when
            // InvokePost itself is routed with options.
            if (oDataQueryOptions != null)
            {
                AddODataParameters(session, oDataQueryOptions);
            }


            ActionResult result = OperationAction.Execute(operation, session);
            if (!result.IsSuccess)
            {
                // When the failed result has no error text, the message stays empty and nothing is
                // logged, but the 400 is still thrown.
                var errorString = "";
                if (!string.IsNullOrEmpty(result.Error))
                {
                    errorString = "Операция '" + key + "' вернула ошибку: " + result.Error + ".";
                    Log.Write(errorString);
                }
                throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest,
                    new Microsoft.OData.ODataError() { ErrorCode = "400", Message = errorString }));
            }

            var invokeOperation = new InvokeOperation();
            // An operation declaring no returns answers with an empty InvokeOperation.
            if (operation.Returns.Count == 0)
            {
                return Ok(invokeOperation);
            }

            foreach (var returnFieldInfo in operation.Returns)
            {

                // A return field is copied when the session holds a non-null value, or when it is
                // a ReturnFieldInfo with ReturnNull set, which lets null be written explicitly.
                // Example: a declared return absent from the session gives null and is skipped
                // unless ReturnNull is true.
                bool returnNull = false;
                if (returnFieldInfo is ReturnFieldInfo)
                {
                    returnNull = (returnFieldInfo as ReturnFieldInfo).ReturnNull;
                }
                object value = session.Contains(returnFieldInfo.FieldName)
                    ? session.GetVariableValue(returnFieldInfo.FieldName)
                    : null;
                if (value != null || returnNull)
                {
                    var nativeType = returnFieldInfo.FieldNativeType;
                    if (nativeType != null)
                    {
                        value = Convertion.Convert(value, nativeType);
                    }
                    invokeOperation.SetField(returnFieldInfo.FieldName, value);
                }

            }

            return Ok(invokeOperation);
        }

        /// <summary>
        /// Translates parsed OData options into session entries: filter and orderBy as
        /// RowCollections built by the helpers below, top and skip as strings. Each key is set only
        /// when its option was given.
        /// </summary>
        private void AddODataParameters(ActionSession session, ODataQueryOptions<InvokeOperation> oDataQueryOptions)
        {
            if (oDataQueryOptions.Filter != null)
            {
                RowCollection rowCollection = new RowCollection();
                AddODataNode(rowCollection, oDataQueryOptions.Filter.FilterClause.Expression);

                session["filter"] = rowCollection;
            }

            if (oDataQueryOptions.OrderBy != null)
            {
                RowCollection rowCollection = new RowCollection();
                AddODataOrderBy(rowCollection, oDataQueryOptions.OrderBy.OrderByNodes);
                session["orderBy"] = rowCollection;
            }

            if (oDataQueryOptions.Top != null)
            {
                session["top"] = oDataQueryOptions.Top.Value.ToString();
            }

            if (oDataQueryOptions.Skip != null)
            {
                session["skip"] = oDataQueryOptions.Skip.Value.ToString();
            }
        }

        /// <summary>
        /// Flattens a filter tree into rows. Convert nodes are unwrapped, 'and' recurses into both
        /// sides, and 'eq' or a two-argument 'contains' adds one row each; any other operator or
        /// node, such as 'or' or 'gt', is dropped without error. Example: Name eq 'a' and
        /// contains(Code,'x') gives two rows, eq on Name and contains on Code.
        /// </summary>
        void AddODataNode(RowCollection rowCollection, Microsoft.OData.UriParser.SingleValueNode expression)
        {
            if (expression is Microsoft.OData.UriParser.ConvertNode)
            {
                AddODataNode(rowCollection, ((Microsoft.OData.UriParser.ConvertNode)expression).Source);
            }
            else if (expression is Microsoft.OData.UriParser.BinaryOperatorNode)
            {
                Microsoft.OData.UriParser.BinaryOperatorNode node = (Microsoft.OData.UriParser.BinaryOperatorNode)expression;
                if (node.OperatorKind == Microsoft.OData.UriParser.BinaryOperatorKind.And)
                {
                    AddODataNode(rowCollection, node.Left);
                    AddODataNode(rowCollection, node.Right);
                }
                else if (node.OperatorKind == Microsoft.OData.UriParser.BinaryOperatorKind.Equal)
                {
                    // The field must be on the left and the value on the right; the reversed order
                    // yields nulls and no row.
                    var field = GetODataField(node.Left);
                    var value = GetODataValue(node.Right);

                    AddODataRow(rowCollection, field, value, "eq");
                }
            }
            else if (expression is Microsoft.OData.UriParser.SingleValueFunctionCallNode)
            {
                Microsoft.OData.UriParser.SingleValueFunctionCallNode node = (Microsoft.OData.UriParser.SingleValueFunctionCallNode)expression;
                if (node.Name == "contains")
                {
                    var @params = node.Parameters.ToArray();
                    if (@params.Length == 2)
                    {
                        var field = GetODataField(@params[0]);
                        var value = GetODataValue(@params[1]);
                        AddODataRow(rowCollection, field, value, "contains");
                    }
                }
            }
        }

        /// <summary>
        /// Only open property access yields a name, after unwrapping conversions; any other node
        /// returns null.
        /// </summary>
        private string GetODataField(Microsoft.OData.UriParser.QueryNode queryNode)
        {
            if (queryNode is Microsoft.OData.UriParser.ConvertNode)
            {
                return GetODataField(((Microsoft.OData.UriParser.ConvertNode)queryNode).Source);
            }
            else if (queryNode is Microsoft.OData.UriParser.SingleValueOpenPropertyAccessNode)
            {
                return ((Microsoft.OData.UriParser.SingleValueOpenPropertyAccessNode)queryNode).Name;
            }

            return null;
        }

        /// <summary>
        /// Only string constants are accepted; numbers, dates and null literals give null, which
        /// makes AddODataRow leave the condition out.
        /// </summary>
        private string GetODataValue(Microsoft.OData.UriParser.QueryNode queryNode)
        {
            if (queryNode is Microsoft.OData.UriParser.ConvertNode)
            {
                return GetODataValue(((Microsoft.OData.UriParser.ConvertNode)queryNode).Source);
            }
            else if ((queryNode is Microsoft.OData.UriParser.ConstantNode) &&
                (((Microsoft.OData.UriParser.ConstantNode)queryNode).Value is string))
            {
                return (string)((Microsoft.OData.UriParser.ConstantNode)queryNode).Value;
            }

            return null;
        }

        /// <summary>
        /// Each row carries field, value and operation entries; a condition missing its field or
        /// its value is not added.
        /// </summary>
        private static void AddODataRow(RowCollection rowCollection, string field, string value, string operation)
        {
            if (field != null && value != null)
            {
                var row = new Row();
                row.Fields["field"] = field;
                row.Fields["value"] = value;
                row.Fields["operation"] = operation;
                rowCollection.Add(row);
            }
        }

        /// <summary>
        /// Keeps the order of the $orderby clauses, turning each open-property node into a row with
        /// its field and 'asc' or 'desc'; other node kinds are skipped.
        /// </summary>
        void AddODataOrderBy(RowCollection rowCollection, IList<OrderByNode> orderByNodes)
        {
            for (int i = 0; i < orderByNodes.Count; i++)
            {
                if (orderByNodes[i] is OrderByOpenPropertyNode)
                {
                    OrderByOpenPropertyNode node = (OrderByOpenPropertyNode)orderByNodes[i];
                    var row = new Row();
                    row.Fields["field"] = node.PropertyName;
                    row.Fields["direction"] = node.Direction == Microsoft.OData.UriParser.OrderByDirection.Ascending ? "asc" : "desc";
                    rowCollection.Add(row);
                }
            }
        }



        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(InvokeOperation))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(string key, InvokeOperation entity)
        {
            // Delegates without query options, so this route never passes filter, order, top or
            // skip to the operation.
            return InvokePost(key, entity);
        }
    }
}
