/*
 * Serves the product book over OData and drives two batch mechanisms. Single-item and batch writes
 * go through a static ObjectSaveScheduler keyed by typeof(ProductsBook), so every request and
 * every client shares one update session. BeginUpdate or BeginOverwrite opens the session, and
 * Post, Put and PostList schedule products into it; EndUpdate, EndOverwrite and the Reset actions
 * end or reset it. Bulk upload from field lists goes through a static ProductUploadManager in the
 * order BeginUploadProducts, AddProductToUpload or AddProductsToUpload, then EndUploadProducts or
 * ResetUploadProducts. Upload steps that report false become exceptions.
 */
using System;
using System.Linq;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.ZalvaVik.API.V1.Saver;
using Alnotor.ZalvaVik.API.V1.Saver.Providers;
using Alnotor.Security;
using Alnotor.Warehouse;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Swashbuckle.Swagger.Annotations;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    #region Products
    [AuthorizationPermit(RoleUserGroup.SuperVisors, RoleUserGroup.Operators)]
    [ODataRoutePrefix("Products")]
    public class ProductsV1Controller : ODataController
    {
        #region Product

        /// <summary>
        /// Static, so it outlives the controller instances that Web API creates per request; the
        /// key passed to it is always typeof(ProductsBook).
        /// </summary>
        private static readonly ObjectSaveScheduler<Type, ProductCollection> _scheduler =
                     new ObjectSaveScheduler<Type, ProductCollection>(new ProductsSchedullerSaverProvider());

        /// <summary>
        /// Static as well, so the Begin, Add and End upload calls, made in separate requests, all
        /// reach the same instance.
        /// </summary>
        private static readonly ProductUploadManager _uploadManager = new ProductUploadManager(new ProductUploadProvider());

        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<Product> Get()
        {
            // Returns the live product collection as IQueryable, and EnableQuery applies the
            // client's query options, allowing at most 1000 nodes in a filter expression.
            return ProductsBook.Products.AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(Product))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            var entity = ProductsBook.Products.FindById(key);
            if (entity == null)
            {
                return NotFound();
            }
            return Ok(entity);
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.Created, null, typeof(Product))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(Product entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // Existence is checked before scheduling, so the response tells whether the id was
            // known beforehand: Updated for an existing id, Created for a new one.
            bool exists = ProductsBook.Products.FindById(entity.Id) != null;
            var @new = new ProductCollection { entity };
            // BeginUpdate is called with overwrite false before each Update. Among Post, PostList,
            // Put and Delete, only Delete calls EndUpdate itself.
            _scheduler.BeginUpdate(typeof (ProductsBook), false);
            _scheduler.Update(typeof(ProductsBook), @new);
            if (exists)
            {
                return Updated(entity);
            }
            return Created(entity);
        }

        public IHttpActionResult PostList(System.Collections.Generic.IEnumerable<Product> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // All products go to the scheduler in one Update call. An empty body schedules an
            // empty collection and still returns 200.
            var @new = new ProductCollection();
            foreach (var product in value)
            {
                @new.Add(product);
            }
            _scheduler.BeginUpdate(typeof(ProductsBook), false);
            _scheduler.Update(typeof(ProductsBook), @new);
            return Ok();
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, Product update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // key only decides between Updated and Created; the object scheduled is update as
            // sent, with its own Id.
            bool exists = ProductsBook.Products.FindById(key)!=null;
            var @new = new ProductCollection { update };
            _scheduler.BeginUpdate(typeof(ProductsBook), false);
            _scheduler.Update(typeof(ProductsBook), @new);

            if (exists)
            {
                return Updated(update);
            }
            return Created(update);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            // An unknown key is ignored and still answered with 204. A found product is removed in
            // a full Begin, Remove, End cycle with overwrite false.
            var entity = ProductsBook.Products.FindById(key);
            if (entity != null)
            {
                _scheduler.BeginUpdate(typeof(ProductsBook), false);
                _scheduler.Remove(typeof(ProductsBook), new ProductCollection { entity });
                _scheduler.EndUpdate(typeof(ProductsBook), false);
            }
            return StatusCode(HttpStatusCode.NoContent);
        }


        #endregion

        #region Batch Add, Update or Replace

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndUpdate()
        {
            // Ends the session with overwrite false; EndOverwrite makes the same call with true.
            // Begin and End differ between the two batch regions only by this flag.
            _scheduler.EndUpdate(typeof(ProductsBook), false);
            return StatusCode(HttpStatusCode.NoContent);
        }
   
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult ResetUpdate()
        {
            // Makes the same call as ResetOverwrite, since a reset takes no overwrite flag.
            _scheduler.ResetUpdate(typeof(ProductsBook));
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult BeginUpdate()
        {
            _scheduler.BeginUpdate(typeof(ProductsBook), false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        #endregion

        #region Batch Replace

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndOverwrite()
        {
            _scheduler.EndUpdate(typeof(ProductsBook), true);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult BeginOverwrite()
        {
            // Opens the session with overwrite true, the same value that EndOverwrite passes.
            _scheduler.BeginUpdate(typeof(ProductsBook), true);
            return StatusCode(HttpStatusCode.NoContent);
        }
        
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult ResetOverwrite()
        {
            _scheduler.ResetUpdate(typeof(ProductsBook));
            return StatusCode(HttpStatusCode.NoContent);
        }

        #endregion

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        [SwaggerActionDescription("lschema", "Массив, описывающий схему выгрузки. Содержит наименования полей объектов Product [Товар] и Packing [Упаковка] в виде “Product.ИмяПоля” или “Packing.ИмяПоля”.")]
        [SwaggerActionDescription("rewriteProductsBook", "Перезаписывать справочник")]
        [SwaggerActionDescription("useFullTextSearch","Флаг, задающий нужно ли генерировать полнотекстовый поиск") ]
        public IHttpActionResult BeginUploadProducts(ODataActionParameters parameters)
        {
            // The indexer throws if lschema is absent, and the null check catches a parameter sent
            // as null. Both flags are optional and default to false; a value that is not a bool
            // fails on the cast.
            var lSchema = (System.Collections.Generic.IEnumerable<string>)parameters["lschema"];   
            if (lSchema == null)
            {
                throw new Exception("Параметр lschema не может быть пустым");
            }
            object rewriteValue, fullTextValue;
            parameters.TryGetValue("rewriteProductsBook", out rewriteValue);
            parameters.TryGetValue("useFullTextSearch", out fullTextValue);
            bool rewriteProductsBook = (bool) (rewriteValue ?? false);
            bool useFullTextSearch = (bool) (fullTextValue ?? false);
            // A false result from the upload manager becomes a plain Exception, which Web API
            // reports as a server error rather than a 400.
            if (!_uploadManager.BeginUploadProducts(lSchema.ToList(), rewriteProductsBook, useFullTextSearch))
            {
                throw new Exception("Ошибка начала загрузки товаров");
            }
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        [SwaggerActionDescription("values", "Массив (для 1С 8.x) или Список значений (для 1С 7.7), содержащий поля объектов Product [Товар] и Packing [Упаковка]")]
        public IHttpActionResult AddProductToUpload(ODataActionParameters parameters)
        {
            // values arrives as strings and is passed on element by element as a list of object.
            var values = (System.Collections.Generic.IEnumerable<string>)parameters["values"];
            if (values == null)
            {
                throw new Exception("Параметр values не может быть пустым");
            }
            if (!_uploadManager.AddProductToUpload(values.Cast<object>().ToList()))
            {
                throw new Exception("Ошибка добавления товара в загрузки товаров");
            }
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        [SwaggerActionDescription("flds", "Массив (для 1С 8.x) или Список значений (для 1С 7.7), содержащий поля объектов Product [Товар] и Packing [Упаковка]")]
        public IHttpActionResult AddProductsToUpload(ODataActionParameters parameters)
        {
            // flds follows the same pattern as values, but it is handed over as a List<string> to
            // AddProductsToUploadFromList.
            var strFields = (System.Collections.Generic.IEnumerable<string>)parameters["flds"];
            if (strFields == null)
            {
                throw new Exception("Параметр flds не может быть пустым");
            }

            if (!_uploadManager.AddProductsToUploadFromList(strFields.ToList()))
            {
                throw new Exception("Ошибка добавления загрузки товаров");
            }
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndUploadProducts()
        {
            // Ends the upload started by BeginUploadProducts; a false result from the manager
            // raises an exception.
            if (!_uploadManager.EndUploadProducts())
            {
                throw new Exception("Ошибка завершения загрузки товаров");
            }
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult ResetUploadProducts()
        {
            if (!_uploadManager.ResetUploadProducts())
            {
                throw new Exception("Ошибка отмены загрузки товаров");
            }
            return StatusCode(HttpStatusCode.NoContent);
        }
    }
    #endregion
}
