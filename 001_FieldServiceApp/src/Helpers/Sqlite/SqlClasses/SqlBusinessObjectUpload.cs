/*
 * Keeps a local queue of save requests as BusinessObjectUploadModel rows. A SaveRequest plus an
 * UploadType is flattened into a row, with its fields serialized to JSON, and inserted. Rows are
 * later read back sorted by Id, either all, only non-update ones, or per record id.
 * CreateSaveRequest then rebuilds a SaveRequest from each row, and finished rows are updated or
 * deleted by Id.
 */
using System.Collections.Generic;
using System.Linq;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models.Enum;
using Newtonsoft.Json;
using FieldServiceApp.Helpers.Sqlite.SqlModels;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlBusinessObjectUpload
    {
        public SqlBusinessObjectUpload()
        {
            SqlDbBase.Instance.DatabaseConnection.CreateTable<BusinessObjectUploadModel>();
        }

        public int StoreBusinessObjectsUploads(SaveRequest saveRequest, UploadType uploadType)
        {
            if (saveRequest == null)
                return 0;
            return SqlDbBase.Instance.DatabaseConnection.Insert(CreateBusinessObjectUploadModel(saveRequest, uploadType), typeof(BusinessObjectUploadModel));

        }

        public List<BusinessObjectUploadModel> GetAllNewBusinessObjectUploads()
        {
            // Any stored upload type other than the exact text "Update" counts as new; the text is
            // compared with what CreateBusinessObjectUploadModel wrote through
            // UploadType.ToString().
            return SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>().Where(x => x.UploadType != "Update")
                .OrderBy(x => x.Id).ToList();
        }

        public List<BusinessObjectUploadModel> GetAllBusinessObjectUploads()
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>()
                .OrderBy(x => x.Id).ToList();
        }

        public List<BusinessObjectUploadModel> GetBusinessObjectUploadsByRecId(string busObRecId)
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<BusinessObjectUploadModel>().Where(x => x.BusObRecId == busObRecId)
                .OrderBy(x => x.Id).ToList();
        }

        public int UpdateBusinessObjectUploads(BusinessObjectUploadModel businessObjectUploadModel)
        {
            if (businessObjectUploadModel == null)
                return 0;
            return SqlDbBase.Instance.DatabaseConnection.Update(businessObjectUploadModel, typeof(BusinessObjectUploadModel));
        }

        public int DeleteBusinessObjectUploads(BusinessObjectUploadModel businessObjectUploadModel)
        {
            // The table name is taken from the model class name and the Id is bound as a
            // parameter; a null model binds null, and because "Id = NULL" is never true, no row is
            // deleted.
            var sql = $"DELETE FROM {nameof(BusinessObjectUploadModel)} WHERE Id=?";
            return SqlDbBase.Instance.DatabaseConnection.Execute(sql, businessObjectUploadModel?.Id);
        }

        /// <summary>
        /// Flattens a SaveRequest into a storable row: Fields becomes a JSON string, and the cache
        /// scope and upload type become their enum names so that the text filter above can compare
        /// them.
        /// </summary>
        public static BusinessObjectUploadModel CreateBusinessObjectUploadModel(SaveRequest saveRequest, UploadType uploadType)
        {
            return new BusinessObjectUploadModel
            {
                BusObRecId = saveRequest?.BusObRecId,
                BusObId = saveRequest?.BusObId,
                BusObPublicId = saveRequest?.BusObPublicId,
                CacheKey = saveRequest?.CacheKey,
                CacheScope = saveRequest?.CacheScope.ToString(),
                Fields = saveRequest?.Fields != null ? JsonConvert.SerializeObject(saveRequest.Fields) : null,
                Persist = saveRequest?.Persist,
                UploadType = uploadType.ToString(),
            };
        }

        /// <summary>
        /// Reverses CreateBusinessObjectUploadModel: the Fields JSON is parsed back into a list,
        /// which is empty rather than null when no JSON was stored.
        /// </summary>
        public static SaveRequest CreateSaveRequest(BusinessObjectUploadModel businessObjectUploadModel)
        {
            var saveRequest = new SaveRequest
            {
                BusObRecId = businessObjectUploadModel?.BusObRecId,
                BusObId = businessObjectUploadModel?.BusObId,
                BusObPublicId = businessObjectUploadModel?.BusObPublicId,
                CacheKey = businessObjectUploadModel?.CacheKey,
                Fields = businessObjectUploadModel?.Fields != null ? JsonConvert.DeserializeObject<List<FieldTemplateItem>>(businessObjectUploadModel.Fields) : new List<FieldTemplateItem>(),
                Persist = businessObjectUploadModel?.Persist
            };

            // CacheScope is set only when a name was stored; Enum.Parse throws if the stored text
            // names no CacheScopeEnum member.
            if (!string.IsNullOrEmpty(businessObjectUploadModel?.CacheScope))
                saveRequest.CacheScope = (SaveRequest.CacheScopeEnum)System.Enum.Parse(typeof(SaveRequest.CacheScopeEnum), businessObjectUploadModel.CacheScope);

            return saveRequest;
        }

    }
}
