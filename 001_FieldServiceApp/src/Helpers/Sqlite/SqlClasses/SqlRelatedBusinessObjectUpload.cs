/*
 * Queues related-object save requests in a local SQLite table so they can be uploaded later. A
 * RelatedSaveRequest is flattened into a RelatedBusinessObjectUploadModel, with its fields as a
 * JSON string and its enums as their names. The queued rows can then be listed, filtered by record
 * or parent record, updated, or deleted once handled.
 */
using System.Collections.Generic;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.Enum;
using Newtonsoft.Json;
using System.Linq;
using FieldServiceApp.Helpers.Sqlite.SqlModels;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlRelatedBusinessObjectUpload
    {
        public SqlRelatedBusinessObjectUpload()
        {
            SqlDbBase.Instance.DatabaseConnection.CreateTable<RelatedBusinessObjectUploadModel>();
        }

        /// <summary>
        /// A null request inserts nothing and returns 0; otherwise the return value is sqlite-net's
        /// insert row count.
        /// </summary>
        public int StoreRelatedBusinessObjectsUploads(RelatedSaveRequest relatedSaveRequest, UploadType uploadType)
        {
            return relatedSaveRequest != null ?
                SqlDbBase.Instance.DatabaseConnection.Insert(CreateRelatedBusinessObjectUploadModel(uploadType, relatedSaveRequest),
                typeof(RelatedBusinessObjectUploadModel)) : 0;
        }

        /// <summary>
        /// UploadType holds the enum name written at insert time, so this returns every queued row
        /// whose type is not "Update", ordered by Id.
        /// </summary>
        public List<RelatedBusinessObjectUploadModel> GetAllNewRelatedBusinessObjectUploads()
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessObjectUploadModel>()
                .Where(x => x.UploadType != "Update")
                .OrderBy(x => x.Id)
                .ToList();
        }

        public List<RelatedBusinessObjectUploadModel> GetAllRelatedBusinessObjectUploads()
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessObjectUploadModel>()
                .OrderBy(x => x.Id)
                .ToList();
        }
        public List<RelatedBusinessObjectUploadModel> GetRelatedBusinessObjectUploadsByRecId(string busObRecId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessObjectUploadModel>()
                .Where(x => x.BusObRecId == busObRecId)
                .OrderBy(x => x.Id)
                .ToList();
        }
        public List<RelatedBusinessObjectUploadModel> GetRelatedBusinessObjectUploadsByParentRecId(string parentBusObRecId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<RelatedBusinessObjectUploadModel>()
                .Where(x => x.ParentBusObRecId == parentBusObRecId)
                .OrderBy(x => x.Id)
                .ToList();
        }


        /// <summary>
        /// A null model is ignored and returns 0.
        /// </summary>
        public int UpdateRelatedBusinessObjectUploads(RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            return relatedBusinessObjectUploadModel != null ? 
                SqlDbBase.Instance.DatabaseConnection.Update(relatedBusinessObjectUploadModel, typeof(RelatedBusinessObjectUploadModel)) : 0;
        }

        public int DeleteRelatedBusinessObjectUploads(RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
        {
            return SqlDbBase.Instance.DatabaseConnection.Delete(relatedBusinessObjectUploadModel);
        }

        /// <summary>
        /// Fields is serialized with Json.NET because the table stores it as a single text column,
        /// and the upload type and cache scope are stored via ToString.
        /// </summary>
        private static RelatedBusinessObjectUploadModel CreateRelatedBusinessObjectUploadModel(UploadType uploadType, RelatedSaveRequest relatedSaveRequest)
        {
            return new RelatedBusinessObjectUploadModel
            {

                ParentBusObId = relatedSaveRequest.ParentBusObId,
                ParentBusObPublicId = relatedSaveRequest.ParentBusObPublicId,
                ParentBusObRecId = relatedSaveRequest.ParentBusObRecId,
                RelationshipId = relatedSaveRequest.RelationshipId,
                BusObRecId = relatedSaveRequest.BusObRecId,
                BusObId = relatedSaveRequest.BusObId,
                BusObPublicId = relatedSaveRequest.BusObPublicId,
                CacheKey = relatedSaveRequest.CacheKey,
                Fields = JsonConvert.SerializeObject(relatedSaveRequest.Fields),
                UploadType = uploadType.ToString(),
                CacheScope = relatedSaveRequest.CacheScope.ToString(),
                Persist = relatedSaveRequest.Persist
            };
        }
    }
}
