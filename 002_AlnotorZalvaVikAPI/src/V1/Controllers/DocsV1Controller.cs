/*
 * Serves documents as an OData resource over HTTP. It reads, creates, replaces, patches and
 * deletes whole documents, their tables and their declared items, and places or lifts time-limited
 * blocks. Single-document lookups go through GetDocById, which prefers the copy held by the shared
 * static save scheduler over the stored one, so callers read and modify any in-progress copy.
 * Write paths register the document with the scheduler through BeginUpdate before changing it:
 * replace and patch then Commit, and declared-item changes are pushed with Update. Read paths that
 * carry both the exchtype and connectiontoken headers pass each returned document through
 * CheckDemoAndTrimDocument. Most overloads that add a document type key ignore it and act on the
 * document ID alone.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Alnotor.Common;
using Alnotor.Licensing;
using Alnotor.ZalvaVik.API.Extensions;
using Alnotor.Connectivity;
using Alnotor.Infrastructure;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.ZalvaVik.API.V1.Saver;
using Alnotor.ZalvaVik.API.V1.Saver.Providers;
using Alnotor.Security;
using Alnotor.Warehouse;
using Swashbuckle.Swagger.Annotations;
using Environment = Alnotor.Warehouse.Environment;

#endregion // Using Directives

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    [AuthorizationPermit(RoleUserGroup.HttpInteractiveViewer, RoleUserGroup.HttpFullUser)]

    public class DocsV1Controller : ODataController
    {
        /// <summary>
        /// Static, so one scheduler instance is shared by every request and every controller
        /// instance. It is the store that GetDocById consults first.
        /// </summary>
        private static readonly ObjectSaveScheduler<Document, DocumentItemCollection> _scheduler = new ObjectSaveScheduler<Document, DocumentItemCollection>(new DocumentSaverSchedulerProvider());
        /// <summary>
        /// Separate scheduler used only by Block and Unblock. Its provider is built around
        /// _scheduler, so the two schedulers are linked through that provider rather than being
        /// independent.
        /// </summary>
        private static readonly ObjectSaveScheduler<Document, DocumentItemCollection> _schedulerBlock = new ObjectSaveScheduler<Document, DocumentItemCollection>(new DocumentBlockSchedulerProvider(_scheduler));

        #region Document

        /// <summary>
        /// Возвращает все документы на сервере
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<Document> Get()
        {
            // Materialised into a list so the trimming loop below can modify the same objects that
            // are later exposed as IQueryable.
            List<Document> documents = DocumentStorage.GetAllDocumentsWithFinishedCheck().ToList();

            // Trimming runs before EnableQuery applies the OData options to the returned
            // queryable. Every document is therefore checked, including ones a $filter or $top
            // will drop.
            if (IsRequestWithConnectionToken())
            {
                foreach (var doc in documents)
                {
                    CheckDemoAndTrimDocument(doc);
                }
            }

            return documents.AsQueryable();
        }

        /// <summary>
        /// Возвращает документ по его ID
        /// </summary>
        /// <param name="key">ID документа</param>
        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, type: typeof(Document))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            // Goes through GetDocById, so a document currently held by the scheduler is returned
            // in its scheduled state rather than the stored one.
            var doc = GetDocById(key);
            if (doc == null)
            {
                return NotFound();
            }

            if (IsRequestWithConnectionToken())
            {
                CheckDemoAndTrimDocument(doc);
            }

            return Ok(doc);
        }

        /// <summary>
        /// Возвращает документы определенного типа
        /// </summary>
        /// <param name="key">ID типа документа</param>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<Document> GetSub([FromODataUri] string key)
        {
            // The key is a document type identifier, resolved to a type name inside
            // GetDocsByTypeName. An unknown type yields an empty collection, not a 404.
            var docCollection = GetDocsByTypeName(key);

            if (IsRequestWithConnectionToken())
            {
                foreach (var doc in docCollection)
                {
                    CheckDemoAndTrimDocument(doc);
                }
            }

            return docCollection.AsQueryable();
        }

        /// <summary>
        /// Вовращает документ определенного типа и заданного ID
        /// </summary>
        /// <param name="key">ID типа документа</param>
        /// <param name="relatedKey">ID документа</param>
        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, type: typeof(Document))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult GetSub([FromODataUri] string key, string relatedKey)
        {
            // The type key is not used here. The document is located by relatedKey alone, so its
            // type is not compared with key.
            var doc = GetDocById(relatedKey);
            if (doc == null)
            {
                return NotFound();
            }

            if (IsRequestWithConnectionToken())
            {
                CheckDemoAndTrimDocument(doc);
            }

            return Ok(doc);
        }

        /// <summary>
        /// Создает новый документ
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, type: typeof(Document))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(Document document)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Missing IDs are filled with a new GUID before scheduling, so the scheduler always
            // receives a keyed document and the Created response shows the final ID.
            if (String.IsNullOrEmpty(document.Id))
            {
                document.Id = Guid.NewGuid().ToString();
            }

            // Only BeginUpdate is called here, with no Commit, unlike Put and Patch. Creation is
            // left to whatever the scheduler does with documents it holds.
            _scheduler.BeginUpdate(document);

            return Created(document);
        }

        /// <summary>
        /// Создает новые документы
        /// </summary>
        public IHttpActionResult PostList(IEnumerable<Document> value)
        {
            // ModelState covers the whole list, so one invalid element rejects the batch before
            // any document is scheduled.
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Each element goes through the single-document Post. Its per-item result is
            // discarded, so the response is 200 even if an individual Post returned BadRequest.
            // Earlier items stay scheduled regardless of later ones.
            foreach (var doc in value)
            {
                this.Post(doc);
            }

            return Ok();
        }

        /// <summary>
        /// Создает новые документы
        /// </summary>
        public IHttpActionResult PostList(string key, IEnumerable<Document> value)
        {
            // The key is ignored and the list is handled as if posted to the root collection.
            return PostList(value);
        }

        /// <summary>
        /// Создает новый документ для определенного типа
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, type: typeof(Document))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(string key, Document document)
        {
            // The type key is ignored, so the document's own DocumentTypeName, not the URL,
            // decides its type.
            return Post(document);
        }

        /// <summary>
        /// Создает документ с определенным ID
        /// </summary>
        /// <param name="key">ID документа</param>
        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        public IHttpActionResult Put([FromODataUri] string key, Document document)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The body's own Id wins over the URL key. A body with Id "a" PUT to key "b" is
            // scheduled under "a", and key is used only when the body has no Id.
            if (String.IsNullOrEmpty(document.Id))
            {
                document.Id = key;
            }

            // Put hands the scheduler the full incoming object, then commits immediately. No
            // existing document is loaded first, so this both creates and replaces.
            _scheduler.BeginUpdate(document);
            _scheduler.Commit(document);
            return Updated(document);
        }

        /// <summary>
        /// Создает документ с определенным ID определенного типа
        /// </summary>
        /// <param name="key">ID типа документа</param>
        /// <param name="relatedKey">ID документа</param>
        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, string relatedKey, Document document)
        {
            return Put(relatedKey, document);
        }

        /// <summary>
        /// Обновляет документ с заданным ID
        /// </summary>
        /// <param name="key">ID документа</param>
        /// <param name="document">Новые значения</param>
        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<Document> document)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Patch needs an existing document: the delta is applied onto the scheduled or stored
            // instance found here. An unknown key gives 404 rather than creating a document.
            Document originalDocument = GetDocById(key);
            if (originalDocument == null)
            {
                return NotFound();
            }

            // Delta applies only the properties present in the request body onto the found object.
            // Any of them may include Id, which is why the empty-Id check follows.
            document.Patch(originalDocument);

            if (String.IsNullOrEmpty(originalDocument.Id))
            {
                originalDocument.Id = key;
            }

            // Begin and commit happen after all not-found and validation exits, so a rejected
            // patch leaves nothing registered with the scheduler.
            _scheduler.BeginUpdate(originalDocument);
            _scheduler.Commit(originalDocument);
            return Updated(originalDocument);
        }

        /// <summary>
        /// Обновляет документ с заданным ID для определенного типа
        /// </summary>
        /// <param name="key">ID типа документа</param>
        /// <param name="relatedKey">ID документа</param>
        /// <param name="document">Новые значения</param>
        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, string relatedKey, Delta<Document> document)
        {
            return Patch(relatedKey, document);
        }

        /// <summary>
        /// Удаляет документ с заданным ID
        /// </summary>
        /// <param name="key">ID документа</param>
        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            // A missing document still returns 204 below, so repeated deletes of the same key all
            // succeed.
            Document doc = GetDocById(key);
            if (doc != null)
            {
                // The document is released from the scheduler first, so it is not left held there
                // after storage no longer contains it.
                _scheduler.EndUpdate(doc);
                StorageManager.Instance.DocumentStorage.RemoveDocument(doc, key);
                // The removal event carries the caller's address from GetClientIp, which is an
                // empty string when no HTTP context is available.
                StorageManager.Instance.DocumentStorage.RaiseRemoveDocumentEvent(doc, GetClientIp());
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Удаляет из заданного типа документ с заданным ID
        /// </summary>
        /// <param name="key">ID типа документа</param>
        /// <param name="relatedKey">ID документа</param>
        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key, string relatedKey)
        {
            return Delete(relatedKey);
        }

        /// <summary>
        /// Снимает блокировку документа (или отменяет любые изменения документа, полученные с сервера)
        /// </summary>
        /// <param name="key">ID документа</param>
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndUpdate([FromODataUri] string key)
        {
            // Works by ID only, with no lookup, so it succeeds with 204 even for an unknown or
            // unscheduled key.
            _scheduler.EndUpdateById(key);
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Устанавливает время блокировки документа
        /// </summary>
        /// <param name="key">ID документа</param>
        /// <param name="parameters">Параметры</param>
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Block([FromODataUri] string key, ODataActionParameters parameters)
        {
            Document doc = GetDocById(key);
            // The timeout is read from the action parameters before the document check, so the
            // cast runs even for unknown keys.
            int timeout = (int) parameters["timeout"];
            if (doc != null)
            {
                // Requested timeouts are capped at 10000. A request for 25000 blocks with 10000,
                // while 5000 passes unchanged. Values at or below the cap, including zero or
                // negatives, are not adjusted here.
                if (timeout > 10000)
                {
                    timeout = 10000;
                }

                // The block goes through _schedulerBlock, not _scheduler, so ordinary edit
                // sessions and blocks are tracked by different scheduler instances.
                _schedulerBlock.BeginUpdate(doc, false, timeout);
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Снимает блокировку с документа
        /// </summary>
        /// <param name="key">ID документа</param>
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Unblock([FromODataUri] string key)
        {
            Document doc = GetDocById(key);
            if (doc != null)
            {
                _schedulerBlock.EndUpdate(doc);
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        #endregion // Document

        #region Dynamic properties

        /// <summary>
        /// Возвращает дополнительные свойства документа
        /// </summary>
        /// <param name="key">ID документа</param>
        /// <param name="dynamicProperty">Дополнительное свойство</param>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<Row> GetDynamicProperty(string key, string dynamicProperty)
        {
            // An unknown document yields an empty row set instead of 404. The return type set
            // further down is not applied on this early exit.
            Document doc = GetDocById(key);
            if (doc == null)
            {
                return new RowCollection().AsQueryable();
            }

            // The property segment is first treated as a table identifier. If TableStorage knows a
            // table with that Uni, its Name is used. Otherwise the segment itself is tried as a
            // table name.
            string tableName = dynamicProperty;
            var restrictionTable = TableStorage.GetTableByUni(dynamicProperty);
            if (restrictionTable != null)
            {
                tableName = restrictionTable.Name;
            }

            DocumentTable table = doc.Tables.FindByName(tableName);
            if (table == null)
            {
                // Fallback for tables whose name did not match: scan the document's own tables for
                // one whose Info.Uni equals the segment. The null-conditional skips entries with
                // no table or no Info.
                foreach (var clientTable in doc.Tables)
                {
                    if (clientTable?.Info != null && clientTable.Info.Uni == dynamicProperty)
                    {
                        table = clientTable;
                        break;
                    }
                }
            }

            // Marks the response as a RowCollection for the OData layer. It runs before the final
            // null check, so it also applies to the empty result.
            ExpandableExtension.SetOkReturnType(typeof(RowCollection), Request);

            if (table == null)
            {
                return new RowCollection().AsQueryable();
            }

            return table.Rows.AsQueryable();
        }

        /// <summary>
        /// Возвращает дополнительные свойства документа определенного типа
        /// </summary>
        /// <param name="key">ID типа документа</param>
        /// <param name="relatedKey">ID документа</param>
        /// <param name="dynamicProperty">Дополнительное свойство</param>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<Row> GetDynamicProperty(string key, string relatedKey, string dynamicProperty)
        {
            // Same resolution as the single-key overload. The type key is unused and the document
            // is found by relatedKey.
            Document doc = GetDocById(relatedKey);
            if (doc == null)
            {
                return new RowCollection().AsQueryable();
            }

            // Uni-to-name mapping first, then a raw name match, then a scan by Info.Uni, mirroring
            // the overload above.
            string tableName = dynamicProperty;
            var restrictionTable = TableStorage.GetTableByUni(dynamicProperty);
            if (restrictionTable != null)
            {
                tableName = restrictionTable.Name;
            }

            DocumentTable table = doc.Tables.FindByName(tableName);
            if (table == null)
            {
                foreach (var clientTable in doc.Tables)
                {
                    if (clientTable?.Info != null && clientTable.Info.Uni == dynamicProperty)
                    {
                        table = clientTable;
                        break;
                    }
                }
            }


            // Set before the null check so both the found and the empty result carry the
            // RowCollection return type.
            ExpandableExtension.SetOkReturnType(typeof(RowCollection), Request);


            if (table == null)
            {
                return new RowCollection().AsQueryable();
            }

            return table.Rows.AsQueryable();
        }

        #endregion // Dynamic properties

        #region Tables

        /// <summary>
        /// Возвращает список таблиц документа
        /// </summary>
        /// <param name="key">ID документа</param>
        [EnableQuery(MaxNodeCount = 1000)]
        public IHttpActionResult GetTables([FromODataUri] string key)
        {
            // Unlike the dynamic-property reads, a missing document here gives an explicit 404.
            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            return Ok(doc.Tables);
        }

        /// <summary>
        /// Возвращает список таблиц документа определенного типа
        /// </summary>
        /// <param name="key">ID типа документа</param>
        /// <param name="relatedKey">ID документа</param>
        [EnableQuery(MaxNodeCount = 1000)]
        public IHttpActionResult GetTables(string key, string relatedKey)
        {
            // The type key is ignored and the document is located by relatedKey.
            Document doc = GetDocById(relatedKey);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            return Ok(doc.Tables);
        }

        /// <summary>
        /// Добалвяет таблицу к документу с заданным ID
        /// </summary>
        /// <param name="key">ID документа</param>
        /// <param name="documentTable">Таблица документа</param>
        public IHttpActionResult PostToTables([FromODataUri] string key, [FromBody] DocumentTable documentTable)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            // The document is registered with the scheduler before its table list is changed, so
            // the change is made on the scheduled instance. No Commit or Update follows here.
            _scheduler.BeginUpdate(doc);

            // Tables are matched by Name. The first match, if any, is replaced, keeping at most
            // one table per name from this call.
            var foundItem = doc.Tables.FirstOrDefault(x => x.Name == documentTable.Name);

            if (foundItem == null)
            {
                doc.Tables.Add(documentTable);
            }
            else
            {
                // Replacement is remove-then-add, so the new table goes to the end of the list.
                // With tables [A, B], posting a new A gives [B, A'], while posting C gives [A, B,
                // C].
                doc.Tables.Remove(foundItem);
                doc.Tables.Add(documentTable);
            }

            return Ok(documentTable);
        }

        /// <summary>
        /// Добавляет таблицы к документу с заданным ID
        /// </summary>
        /// <param name="key">ID документа</param>
        /// <param name="documentTable">Таблица документа</param>
        public IHttpActionResult PutToTables([FromODataUri] string key, [FromBody] DocumentTable documentTable)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            _scheduler.BeginUpdate(doc);

            // Identical replace-by-name logic to PostToTables: PUT and POST on the tables
            // collection behave the same way.
            var foundItem = doc.Tables.FirstOrDefault(x => x.Name == documentTable.Name);

            if (foundItem == null)
            {
                doc.Tables.Add(documentTable);
            }
            else
            {
                // Remove then add moves a replaced table to the end of the list, as in
                // PostToTables.
                doc.Tables.Remove(foundItem);
                doc.Tables.Add(documentTable);
            }

            return Ok(documentTable);
        }

        /// <summary>
        /// Обновляет таблицы из документа с заданным ID
        /// </summary>
        /// <param name="key">ID документа</param>
        /// <param name="documentTable">Таблица документа</param>
        public IHttpActionResult PatchToTables([FromODataUri] string key, [FromBody] Delta<DocumentTable> documentTable)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            // The target table is matched by the Name carried in the delta's instance, so the
            // request body must include Name for the lookup to find anything.
            var foundItem = doc.Tables.FirstOrDefault(x => x.Name == documentTable.GetInstance().Name);

            if (foundItem == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }            
            
            // Registered only after both not-found checks, so a rejected patch leaves the
            // scheduler untouched.
            _scheduler.BeginUpdate(doc);            
            
            // Only the properties present in the delta are copied onto the existing table object,
            // which stays in its place in the list.
            documentTable.Patch(foundItem);
            return Ok(foundItem);
        }

        /// <summary>
        /// Удаляет таблицу из документа
        /// </summary>
        /// <param name="key">ID документа</param>
        /// <param name="relatedKey">ID таблицы</param>
        public IHttpActionResult DeleteFromTables([FromODataUri] string key, string relatedKey)
        {
            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            _scheduler.BeginUpdate(doc);
            // Removes the first table whose Name equals relatedKey. The document is registered
            // with the scheduler even when no such table exists.
            doc.Tables.Remove(doc.Tables.FirstOrDefault(x => x.Name == relatedKey));

            return StatusCode(HttpStatusCode.NoContent);
        }

        #endregion // Tables

        #region DeclaredItems

        /// <summary>
        /// Reads the document's declared items. Both a missing document and a document without
        /// declared items produce a null result rather than an explicit 404.
        /// </summary>
        [HttpGet]
        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, "OK", typeof(DocumentItem))]
        [SwaggerResponseRemoveDefaults]
        public IQueryable<DocumentItem> GetDeclaredItems([FromODataUri] string key)
        {
            Document doc = GetDocById(key);
            if (doc == null)
            {
                return null;
            }

            DocumentItemCollection declaredItems = doc.DeclaredItems;
            if (declaredItems == null)
            {
                return null;
            }

            return declaredItems.AsQueryable();
        }

        /// <summary>
        /// Same as the single-key overload: the type key is ignored, the document is found by
        /// relatedKey, and a null result is returned when nothing is found.
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<DocumentItem> GetDeclaredItems([FromODataUri] string key, string relatedKey)
        {
            Document doc = GetDocById(relatedKey);
            if (doc == null)
            {
                return null;
            }

            DocumentItemCollection declaredItems = doc.DeclaredItems;
            if (declaredItems == null)
            {
                return null;
            }

            return declaredItems.AsQueryable();
        }

        /// <summary>
        /// Adds or submits one declared item. Unlike the other declared-item writes, an empty key
        /// is rejected with 400 before any lookup.
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, type: typeof(DocumentItem))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult PostToDeclaredItems(string key, DocumentItem declaredItem)
        {

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            if (string.IsNullOrEmpty(key))
            {
                return BadRequest();
            }

            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            // Only the submitted item is passed to Update, not the document's full DeclaredItems
            // list. The scheduler receives just the changes.
            var changedItems = new DocumentItemCollection { declaredItem };

            _scheduler.BeginUpdate(doc);
            _scheduler.Update(doc, changedItems);

            return Ok(declaredItem);
        }

        /// <summary>
        /// Batch form: all submitted items go to the scheduler in one Update call, rather than one
        /// call per item as PostList does for documents.
        /// </summary>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult PostToDeclaredItemsList(string key, [FromBody] IEnumerable<DocumentItem> declaredItems)
        {

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            var changedItems = new DocumentItemCollection();
            // A null body becomes an empty change set. BeginUpdate and Update still run, and the
            // response is 200.
            if (declaredItems != null)
            {
                foreach (var declaredItem in declaredItems)
                {
                    changedItems.Add(declaredItem);
                }
            }
            _scheduler.BeginUpdate(doc);
            _scheduler.Update(doc, changedItems);

            return Ok();
        }

        /// <summary>
        /// Same flow as PostToDeclaredItems but without the empty-key check. PUT and POST differ
        /// only in that check.
        /// </summary>
        [HttpPut]
        [SwaggerResponse(HttpStatusCode.OK, type: typeof(DocumentItem))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult PutToDeclaredItems(string key, [FromBody] DocumentItem declaredItem)
        {

            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            var changedItems = new DocumentItemCollection { declaredItem };

            _scheduler.BeginUpdate(doc);
            _scheduler.Update(doc, changedItems);

            return Ok(declaredItem);
        }

        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.OK, type: typeof(DocumentItem))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult PatchToDeclaredItems(string key, [FromBody] Delta<DocumentItem> declaredItem)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            // The item to patch is matched by the Uid in the delta's instance, so the body must
            // carry Uid. Matching happens before BeginUpdate, so not-found exits leave nothing
            // scheduled.
            var foundItem = doc.DeclaredItems.FirstOrDefault(x => x.Uid == declaredItem.GetInstance().Uid);

            if (foundItem == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            _scheduler.BeginUpdate(doc);
            
            // The delta is applied onto the item already in the document. The same object is then
            // passed to Update as the single changed item and returned.
            declaredItem.Patch(foundItem);

            var changedItems = new DocumentItemCollection { foundItem };
            _scheduler.Update(doc, changedItems);

            return Ok(foundItem);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        [HttpDelete]
        public IHttpActionResult DeleteFromDeclaredItems(string key, string relatedKey)
        {
            // Deletes one declared item by Uid. A missing document gives 404, while a missing item
            // still gives 204.
            Document doc = GetDocById(key);
            if (doc == null)
            {
                return StatusCode(HttpStatusCode.NotFound);
            }

            var foundItem = doc.DeclaredItems.FirstOrDefault(x => x.Uid == relatedKey);
            if (foundItem != null)
            {
                _scheduler.BeginUpdate(doc);
                // The item is removed from the document directly. Update is then called with an
                // empty change set, so the scheduler is told the document changed without being
                // handed any item.
                doc.DeclaredItems.Remove(foundItem);
                _scheduler.Update(doc, new DocumentItemCollection());
            }

            return StatusCode(HttpStatusCode.NoContent);
        }

        #endregion //DeclaredItems

        #region Helpers

        /// <summary>
        /// Resolves a type identifier to stored documents. FindByUni may return several types, but
        /// only the first one's Name is used. No match gives an empty collection.
        /// </summary>
        private DocumentCollection GetDocsByTypeName(string doctypename)
        {
            DocumentTypeCollection docTypes = Environment.Instance.DocumentTypes.FindByUni(doctypename);
            if (docTypes != null && docTypes.Count > 0)
            {
                return DocumentStorage.GetAllDocumentsWithFinishedCheck(docTypes[0].Name);
            }

            return new DocumentCollection();
        }

        /// <summary>
        /// HttpContext.Current is null when no ASP.NET request context is attached to the current
        /// thread. Callers then get an empty string instead of an exception.
        /// </summary>
        private string GetClientIp()
        {
            var httpContext= HttpContext.Current;
            if (httpContext != null)
            {
                return httpContext.Request.UserHostAddressSafe();
            }

            return String.Empty;
        }

        /// <summary>
        /// Looks in the scheduler first and falls back to storage only when it holds nothing for
        /// the ID. A document with pending scheduled changes is therefore always returned in that
        /// state.
        /// </summary>
        private Document GetDocById(string id)
        {
            Document doc = _scheduler.GetScheduledObject(id);
            if (doc == null)
            {
                doc = DocumentStorage.Documents.FindById(id);
            }
            return doc;
        }

        /// <summary>
        /// Both headers must be present for license trimming to apply. Their values are not checked
        /// here and are read later in CheckDemoAndTrimDocument.
        /// </summary>
        private bool IsRequestWithConnectionToken()
        {
            return this.Request.Headers.Contains("exchtype") && this.Request.Headers.Contains("connectiontoken");
        }

        /// <summary>
        /// Checks the document's device licenses against the build date from the request headers.
        /// On any failure it backs up, trims and persists the document in place, so the caller's
        /// reference reflects the trimmed state.
        /// </summary>
        private void CheckDemoAndTrimDocument(Document document)
        {
            // Nothing is done for a null document, a document with no DeviceId, or one the license
            // manager already reports as in demo status.
            if (document == null || String.IsNullOrEmpty(document.DeviceId) || LicenseManager.IsLicenseStatusInDemo(document))
            {
                return;
            }

            string devId = document.DeviceId;
            // Device IDs with these prefixes are exempt unless the application description exists
            // and sets DesktopReqPayment. Only then do they fall through to the full license
            // check.
            if (devId != null && (devId.StartsWith("windows-client") || devId.StartsWith("WIN-")))
            {
                var version = BaseRuntimeContext.Current.AppInstance.GetAppDescription();
                if (version == null || !version.DesktopReqPayment)
                {
                    return;
                }
            }

            string exchangeType = null;
            string connectiontoken = null;
            IEnumerable<string> headerValues;
            // Only the first value of each header is used. A missing header leaves the value null,
            // which ProcessSupportDateHeaders receives as is.
            if (this.Request.Headers.TryGetValues("exchtype", out headerValues))
            {
                exchangeType = headerValues.FirstOrDefault();
            }
            if (this.Request.Headers.TryGetValues("connectiontoken", out headerValues))
            {
                connectiontoken = headerValues.FirstOrDefault();
            }

            bool isCheckDemoAllowed = false;
            try
            {
                // A null build date ends the method without trimming. A DateTime.MaxValue result
                // marks an unknown build date and changes the error produced below.
                var buildDate = ConnectivityServices.ProcessSupportDateHeaders(exchangeType, connectiontoken);
                if (buildDate == null)
                {
                    return;
                }

                // Licenses are looked up in both the platform and the application license folders,
                // for this device, the current time, the document's type and the current
                // environment.
                var licenses = LicenseManager.CheckLicense(
                    new String[]
                    {
                        FolderInfo.GetPlatformLicenseDir(),
                        BaseRuntimeContext.Current.AppInstance.Folders.LicenseFolder,
                    },
                    new DeviceInfo
                    {
                        DeviceId = document.DeviceId
                    },
                    BaseRuntimeContext.Current.AppInstance,
                    DateTime.Now,
                    document.DocumentTypeName,
                    Environment.Instance.Id);
                // No licenses is treated as a failure. The exception is caught below, so this path
                // leads to trimming rather than an error response.
                if (licenses == null || licenses.Count == 0)
                {
                    throw new LicensingException(String.Format(LR.GetLog("No licenses found for device with id '{0}'."), document.DeviceId));
                }

                StringBuilder errMessBuilder = new StringBuilder();
                bool overSupportDateFound = false;

                // Licenses are de-duplicated by file path. The loop stops at the first license
                // still valid: no support end date, a build date within support, or support not
                // yet over. The flag is reset on each pass, so it ends true only if every distinct
                // license fails all three tests.
                foreach (var licenseItem in licenses.GroupBy(x => x.FilePath).Select(y => y.First()))
                {
                    overSupportDateFound = false;

                    if (licenseItem.SupportUntilDate == null)
                    {
                        break;
                    }
                    if (buildDate <= licenseItem.SupportUntilDate)
                    {
                        break;
                    }
                    if (DateTime.Now <= licenseItem.SupportUntilDate)
                    {
                        break;
                    }

                    overSupportDateFound = true;
                    // With an unknown build date no per-file message is added. The error thrown
                    // afterwards reports the connectiontoken header instead.
                    if (buildDate != DateTime.MaxValue) // unknown 1C data processor bulid date
                    {
                        errMessBuilder.AppendFormat(
                            LR.GetLog("The license file: '{0}'. The support date has expired! The release date of 1C:Enterprise data processor ('{1:dd.MM.yyyy}') exceeds the end date of update support ('{2:dd.MM.yyyy}')."),
                            licenseItem.FilePath,
                            buildDate,
                            licenseItem.SupportUntilDate);
                        errMessBuilder.AppendLine();
                    }
                }

                if (overSupportDateFound)
                {
                    // Example: two license files whose support ended before a known build date
                    // each append a line, and the combined text is thrown. If the build date is
                    // MaxValue, the header message is thrown instead.
                    if (buildDate == DateTime.MaxValue) // unknown 1C data processor bulid date
                    {
                        throw new LicensingException(LR.GetLog("Error in connectiontoken header or connectiontoken header is absent."));
                    }
                    throw new LicensingException(errMessBuilder.ToString());
                }
            }
            catch (Exception ex)
            {
                // Every exception in the block, including the licensing errors thrown above and
                // any failure from the lookups, turns into a trimming decision plus a log entry.
                // No error reaches the HTTP response.
                isCheckDemoAllowed = true;
                Log.Write(String.Format(LR.GetLog("License for device with id '{0}' not confirmed. The document '{1}' will be trimmed to 3 lines."), devId, document.Name) + "\r\n" + ex.Message);
            }

            if (isCheckDemoAllowed)
            {
                // The per-document lock keeps backup, trimming and persisting together as one step
                // with respect to other code that takes the same lock.
                lock (DocumentStorage.GetDocumentLock(document.Id))
                {
                    // A backup tagged "before_trimming" is written before the content is cut, so
                    // the untrimmed state is kept in storage.
                    DocumentStorage.BackupDocument(document, "before_trimming");
                    LicenseManager.ProcessCutDocIfDemoLicense(document, isCheckDemoAllowed);
                    DocumentStorage.Persist(document);
                }
            }
        }

        #endregion //Hrlpers
    }
}
