/*
 * Routes OData requests whose path has a type-cast segment right after an entity set, plus some
 * keyed navigation and POST cases. SelectController claims the cast templates for the controller
 * named by the first segment. SelectAction then chooses an action name and writes the key,
 * relatedKey and dynamic-property values into the route data that action parameters bind from.
 * Returning null leaves the request to other routing conventions. SubNavigation builds names of
 * the form "{verb prefix}{navigation name}" and resolves them against the action map.
 * CheckRequestIsList inspects the body so that "List" can be appended when the payload is a
 * {"value":[...]} wrapper.
 */
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http.Controllers;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNet.OData.Routing.Conventions;
using ODataPath = Microsoft.AspNet.OData.Routing.ODataPath;

namespace Alnotor.ZalvaVik.API.Extensions
{
    public partial class SubRoutingConvention : IODataRoutingConvention
    {
        /// <summary>
        /// Only the "~/entityset/cast" and "~/entityset/cast/key" templates are claimed here. For
        /// these, the entity set segment's identifier is used as the controller name, so a cast on
        /// entity set "Orders" is routed to the "Orders" controller. Every other template returns
        /// null.
        /// </summary>
        public string SelectController(ODataPath odataPath, HttpRequestMessage request)
        {
            if (odataPath.PathTemplate == "~/entityset/cast" || odataPath.PathTemplate == "~/entityset/cast/key")
            {
                return odataPath.Segments.First().Identifier;
            }

            return null;
        }

        public string SelectAction(ODataPath odataPath, HttpControllerContext controllerContext, ILookup<string, HttpActionDescriptor> actionMap)
        {
            // For GET, both cast templates map to the single action "GetSub". The cast segment's
            // identifier always becomes the route key. A key value, when present, goes to
            // relatedKey instead.
            if (controllerContext.Request.Method == HttpMethod.Get)
            {
                if (odataPath.PathTemplate == "~/entityset/cast")
                {
                    var sub = odataPath.Segments[1];
                    controllerContext.RouteData.Values[ODataRouteConstants.Key] = sub.Identifier;

                    return "GetSub";
                }
                else if (odataPath.PathTemplate == "~/entityset/cast/key")
                {
                    // For "~/entityset/cast/key", segment 0 is the entity set, 1 is the cast and 2
                    // is the key. A GET on Orders/Cast(5) therefore sets relatedKey = 5 and key =
                    // the cast identifier.
                    if (odataPath.Segments[2] is KeySegment && ((KeySegment)odataPath.Segments[2]).Keys.Any())
                    {
                        var relatedKey = ((KeySegment)odataPath.Segments[2]).Keys.ToArray()[0].Value;
                        controllerContext.RouteData.Values[ODataRouteConstants.RelatedKey] = relatedKey;
                    }
                    controllerContext.RouteData.Values[ODataRouteConstants.Key] = odataPath.Segments[1].Identifier;

                    return "GetSub";
                }
                else if (odataPath.PathTemplate == "~/entityset/cast/key/navigation")
                {
                    // GET on a navigation after a cast uses only the SubNavigation result. A null
                    // result falls through to the template checks below.
                    return SubNavigation(odataPath, controllerContext, actionMap);
                }

            }
            else if (odataPath.PathTemplate == "~/entityset/cast" || odataPath.PathTemplate == "~/entityset/cast/key" || odataPath.PathTemplate == "~/entityset/cast/key/navigation")
            {
                if (odataPath.PathTemplate == "~/entityset/cast")
                {
                    if (odataPath.Segments.Count > 1)
                    {
                        var sub = odataPath.Segments[1];
                        controllerContext.RouteData.Values[ODataRouteConstants.Key] = sub.Identifier;
                    }
                }
                else if (odataPath.PathTemplate == "~/entityset/cast/key")
                {
                    // This check comes before any route value is written, so Operations requests
                    // reach standard routing with their route data unchanged.
                    if (odataPath.NavigationSource.Name == "Operations")
                    {
                        //keep standard processing on Operations.
                        return null;
                    }

                    if (odataPath.Segments[2] is KeySegment && ((KeySegment)odataPath.Segments[2]).Keys.Any())
                    {
                        var relatedKey = ((KeySegment)odataPath.Segments[2]).Keys.ToArray()[0].Value;
                        controllerContext.RouteData.Values[ODataRouteConstants.RelatedKey] = relatedKey;
                    }
                    controllerContext.RouteData.Values[ODataRouteConstants.Key] = odataPath.Segments[1].Identifier;
                }

                if (controllerContext.Request.Method == HttpMethod.Post)
                {
                    // POST falls back to the name from EntitySetAction, passing "Post" as its
                    // third argument, not to a fixed action name.
                    return SubNavigation(odataPath, controllerContext, actionMap) ?? EntitySetAction(odataPath, controllerContext, "Post");
                }
                else if (controllerContext.Request.Method == HttpMethod.Put)
                {
                    return SubNavigation(odataPath, controllerContext, actionMap) ?? "Put";
                }
                else if (controllerContext.Request.Method == HttpMethod.Delete)
                {
                    return SubNavigation(odataPath, controllerContext, actionMap) ?? "Delete";
                }
                else if (controllerContext.Request.Method.Method.ToUpperInvariant() == "PATCH")
                {
                    return SubNavigation(odataPath, controllerContext, actionMap) ?? "Patch";
                }
            }

            // Dynamic-property paths. In the cast form, segment 1 (cast) becomes the key, segment
            // 2 (key value) becomes relatedKey and segment 3 gives the property name. In the plain
            // form, segment 1's key value becomes the key and segment 2 gives the property name.
            if ((odataPath.PathTemplate == "~/entityset/key/dynamicproperty") || (odataPath.PathTemplate == "~/entityset/cast/key/dynamicproperty"))
            {
                if (odataPath.PathTemplate == "~/entityset/cast/key/dynamicproperty")
                {
                    if (odataPath.Segments[2] is KeySegment && ((KeySegment)odataPath.Segments[2]).Keys.Any())
                    {
                        var relatedKey = ((KeySegment)odataPath.Segments[2]).Keys.ToArray()[0].Value;
                        controllerContext.RouteData.Values[ODataRouteConstants.RelatedKey] = relatedKey;
                    }

                    controllerContext.RouteData.Values[ODataRouteConstants.Key] = odataPath.Segments[1].Identifier;
                    controllerContext.RouteData.Values[ODataRouteConstants.DynamicProperty] = odataPath.Segments[3].Identifier;
                }
                else
                {
                    if (odataPath.Segments[1] is KeySegment && ((KeySegment)odataPath.Segments[1]).Keys.Any())
                    {
                        var key = ((KeySegment)odataPath.Segments[1]).Keys.ToArray()[0].Value;
                        controllerContext.RouteData.Values[ODataRouteConstants.Key] = key;
                    }

                    controllerContext.RouteData.Values[ODataRouteConstants.DynamicProperty] = odataPath.Segments[2].Identifier;
                }

                // The action name is the verb prefix plus "DynamicProperty". For example, PUT
                // gives "PutToDynamicProperty" and DELETE gives "DeleteFromDynamicProperty". Verbs
                // with no prefix return null.
                var dynamicPrefix = GetActionMethodPrefix(controllerContext.Request.Method);
                return dynamicPrefix == null ? null : dynamicPrefix + "DynamicProperty";
            }
            else if (odataPath.PathTemplate == "~/entityset/cast/key/action" &&
                controllerContext.Request.Method == HttpMethod.Post)
            {
                // Bound action on a keyed cast entity. Here the key value from segment 2 goes to
                // key and the cast identifier goes to relatedKey, the reverse of the GET cast/key
                // mapping above. The action name is the identifier of the operation segment.
                var operation = odataPath.Segments.Last() as OperationSegment;
                if (operation != null)
                {
                    if (odataPath.Segments[2] is KeySegment && ((KeySegment)odataPath.Segments[2]).Keys.Any())
                    {
                        var key = ((KeySegment)odataPath.Segments[2]).Keys.ToArray()[0].Value;
                        controllerContext.RouteData.Values[ODataRouteConstants.Key] = key;
                    }

                    controllerContext.RouteData.Values[ODataRouteConstants.RelatedKey] = odataPath.Segments[1].Identifier;

                    return operation.Identifier;
                }
            }
            else if (odataPath.PathTemplate == "~/entityset/cast/action" &&
                controllerContext.Request.Method == HttpMethod.Post)
            {
                // Bound action on a cast without a key. Whatever the KeySegment check does, the
                // key is then overwritten with the cast identifier from segment 1. The operation
                // segment's identifier is used as the action name.
                var operation = odataPath.Segments.Last() as OperationSegment;
                if (operation != null)
                {
                    if (odataPath.Segments[2] is KeySegment && ((KeySegment)odataPath.Segments[2]).Keys.Any())
                    {
                        var key = ((KeySegment)odataPath.Segments[2]).Keys.ToArray()[0].Value;
                        controllerContext.RouteData.Values[ODataRouteConstants.Key] = key;
                    }

                    controllerContext.RouteData.Values[ODataRouteConstants.Key] = odataPath.Segments[1].Identifier;

                    return operation.Identifier;
                }
            }
            else if (odataPath.PathTemplate == "~/entityset/key/navigation")
            {
                // PUT, PATCH, DELETE and other non-GET/POST verbs on a keyed navigation. The
                // parent key is stored, then SubNavigation is called with withPatchAndDelete set
                // to true, so collection navigations are allowed for these verbs.
                if (controllerContext.Request.Method != HttpMethod.Get &&
                    controllerContext.Request.Method != HttpMethod.Post) //post, like get, requires the standart processing (like FilterShips(key)).
                {
                    if (odataPath.Segments[1] is KeySegment && ((KeySegment)odataPath.Segments[1]).Keys.Any())
                    {
                        var key = ((KeySegment)odataPath.Segments[1]).Keys.ToArray()[0].Value;
                        controllerContext.RouteData.Values[ODataRouteConstants.Key] = key;
                    }

                    return SubNavigation(odataPath, controllerContext, actionMap, true);
                }
                else if (controllerContext.Request.Method == HttpMethod.Post)
                {
                    // POST to a keyed navigation is routed here only when the first segment is an
                    // entity set and the body is a {"value":[...]} list. In that case the key is
                    // stored and SubNavigation's name is returned, which ends in "List". Any
                    // exception, from the KeySegment cast or from reading the body, is swallowed.
                    // The request then falls through to null and standard routing.
                    if (odataPath.Segments.First() is EntitySetSegment)
                    {
                        try
                        {
                            if (CheckRequestIsList(controllerContext))
                            {
                                var key = ((KeySegment)odataPath.Segments[1]).Keys.ToArray()[0].Value;
                                controllerContext.RouteData.Values[ODataRouteConstants.Key] = key;

                                var subNav = SubNavigation(odataPath, controllerContext, actionMap);
                                if (!string.IsNullOrEmpty(subNav))
                                {
                                    return subNav;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else if (odataPath.PathTemplate == "~/entityset/key/navigation/key" &&
                controllerContext.Request.Method == HttpMethod.Delete)
            {
                // DELETE on a keyed item of a navigation: the parent key becomes the key and the
                // navigation's key becomes relatedKey. For example, DELETE Orders(1)/Lines(7)
                // gives key 1 and relatedKey 7. With withPatchAndDelete set, SubNavigation yields
                // "DeleteFromLines" or the matched action's name.
                if (odataPath.Segments[1] is KeySegment && ((KeySegment)odataPath.Segments[1]).Keys.Any())
                {
                    var key = ((KeySegment)odataPath.Segments[1]).Keys.ToArray()[0].Value;
                    controllerContext.RouteData.Values[ODataRouteConstants.Key] = key;
                }

                if (odataPath.Segments[3] is KeySegment && ((KeySegment)odataPath.Segments[3]).Keys.Any())
                {
                    var relatedKey = ((KeySegment)odataPath.Segments[3]).Keys.ToArray()[0].Value;
                    controllerContext.RouteData.Values[ODataRouteConstants.RelatedKey] = relatedKey;
                }

                return SubNavigation(odataPath, controllerContext, actionMap, true);
            }
            else if (odataPath.PathTemplate == "~/entityset" || odataPath.PathTemplate == "~/entityset/cast")
            {
                // POST to an entity set, or to a key on one, takes its action name from
                // EntitySetAction with a null third argument.
                if (controllerContext.Request.Method == HttpMethod.Post)
                {
                    return EntitySetAction(odataPath, controllerContext, null);
                }
            }
            else if (odataPath.PathTemplate == "~/entityset/key" || odataPath.PathTemplate == "~/entityset/cast/key")
            {
                if (controllerContext.Request.Method == HttpMethod.Post)
                {
                    return EntitySetAction(odataPath, controllerContext, null);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the whole request body synchronously. It removes \r, \n, spaces and tabs from the
        /// first 100 characters only, then checks for the prefix {"value":[. For example, "{
        /// \"value\" : [ {" becomes "{"value":[{" and returns true. A null or empty body returns
        /// false.
        /// </summary>
        private bool CheckRequestIsList(HttpControllerContext controllerContext)
        {
            if (controllerContext.Request.Content != null)
            {
                string requestBody = controllerContext.Request.Content.ReadAsStringAsync().Result;
                if (!string.IsNullOrEmpty(requestBody))
                {
                    //check start of string with ignore whitespaces
                    if (requestBody.Substring(0, Math.Min(100, requestBody.Length)).Replace("\r", "").Replace("\n", "").Replace(" ", "").Replace("\t", "")
                        .StartsWith("{\"value\":["))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        /// <summary>
        /// Maps the HTTP verb to the prefix used in action names, compared without regard to case.
        /// For example, POST on navigation "Lines" gives "PostToLines". Verbs not listed return
        /// null.
        /// </summary>
        private static string GetActionMethodPrefix(HttpMethod method)
        {
            switch (method.Method.ToUpperInvariant())
            {
                case "GET":
                    return "Get";
                case "POST":
                    return "PostTo";
                case "PUT":
                    return "PutTo";
                case "PATCH":
                    return "PatchTo";
                case "DELETE":
                    return "DeleteFrom";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Accepts a navigation property segment as the last segment, or as the second-to-last one,
        /// which covers a trailing key or $count. Returns null in these cases: POST to a
        /// single-valued navigation, PUT/PATCH/DELETE to a collection unless withPatchAndDelete is
        /// set, $count with any verb but GET, or a declaring type that is not an entity type.
        /// </summary>
        private string SubNavigation(ODataPath odataPath, HttpControllerContext controllerContext, ILookup<string, HttpActionDescriptor> actionMap, bool withPatchAndDelete = false)
        {
            // single navigation property path
            var navigationPath = odataPath.Segments.Last() as NavigationPropertySegment ?? odataPath.Segments[odataPath.Segments.Count - 2] as NavigationPropertySegment;
            if (navigationPath == null)
            {
                return null;
            }

            var navigationProperty = navigationPath.NavigationProperty;
            var declaringType = navigationProperty.DeclaringType as Microsoft.OData.Edm.IEdmEntityType;

            if (navigationProperty.TargetMultiplicity() != Microsoft.OData.Edm.EdmMultiplicity.Many &&
                controllerContext.Request.Method == HttpMethod.Post)
            {
                //dont use sub navs in post actions
                return null;
            }

            if (!withPatchAndDelete &&
                navigationProperty.TargetMultiplicity() == Microsoft.OData.Edm.EdmMultiplicity.Many &&
                (controllerContext.Request.Method == HttpMethod.Put ||
                    controllerContext.Request.Method.Method.ToUpperInvariant() == "PATCH" ||
                    controllerContext.Request.Method == HttpMethod.Delete))
            {
                //dont use sub navs patch and delete in entitysets
                return null;
            }

            if (odataPath.Segments.Last() is CountSegment && controllerContext.Request.Method != HttpMethod.Get)
            {
                return null;
            }

            if (declaringType != null)
            {
                // {action}
                // action(cast)/key/{navigation}
                var actionMethodPrefix = GetActionMethodPrefix(controllerContext.Request.Method);
                // The candidate name is the verb prefix plus the navigation name. For example, GET
                // on "Lines" gives "GetLines", and PATCH on "Lines" gives "PatchToLines".
                var actionPrefixed = actionMethodPrefix == null ? null : actionMethodPrefix + navigationProperty.Name;

                if (actionPrefixed != null)
                {
                    // there's no controller matching the declaring type, let's find one by the action
                    var actionDescriptors = actionMap[actionPrefixed];

                    // For paths after a cast, the key value from segment 2 becomes the route key.
                    // If any candidate action has a parameter named "relatedKey", the values are
                    // swapped: the key value moves to relatedKey and the cast identifier from
                    // segment 1 becomes the key.
                    if (odataPath.PathTemplate.StartsWith("~/entityset/cast/key", StringComparison.Ordinal))
                    {
                        var key = ((KeySegment)odataPath.Segments[2]).Keys.ToArray()[0].Value;

                        controllerContext.RouteData.Values[ODataRouteConstants.Key] = key;

                        //check relatedKey in parametrs - need to swap parameters
                        if (actionDescriptors != null)
                        {
                            foreach (var action in actionDescriptors)
                            {
                                foreach (var parameter in action.GetParameters())
                                {
                                    if (parameter.ParameterName == "relatedKey")
                                    {
                                        controllerContext.RouteData.Values[ODataRouteConstants.RelatedKey] = key;
                                        controllerContext.RouteData.Values[ODataRouteConstants.Key] = odataPath.Segments[1].Identifier;
                                    }
                                }
                            }
                        }
                    }

                    // The first matching descriptor's ActionName wins. A {"value":[...]} body
                    // appends "List", so "PostToLines" becomes "PostToLinesList".
                    var actionName = actionDescriptors?.FirstOrDefault()?.ActionName;

                    if (actionName != null)
                    {
                        //change isList to true if body request == {"value" :[ ...
                        if (CheckRequestIsList(controllerContext))
                        {
                            return actionName + "List";
                        }

                        return actionName;
                    }

                    // When no action matches, the prefixed name is still returned unchanged,
                    // without the "List" check.
                    return actionPrefixed;
                }
            }

            return null;
        }
    }
}
