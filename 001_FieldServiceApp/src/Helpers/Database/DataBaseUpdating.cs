/*
 * Points locally stored pending-upload rows at the record id and public id the server returned
 * after a save. Each method loads the matching rows through a SQLite helper, overwrites their id
 * fields from the response, and writes each row back one at a time.
 */
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;

namespace FieldServiceApp.Helpers.Database
{
    public class DataBaseUpdating
    {
        /// <summary>
        /// Finds related uploads whose parent is the locally known BusObRecId and copies the
        /// server's parent ids onto them. Once this runs, the old local id no longer matches those
        /// rows as a parent.
        /// </summary>
        internal static void UpdateParentRelatedItems(BusinessObjectUploadModel businessObjectUploadModel,
            SaveResponse saveResponse)
        {
            var relatedBusinessObjects =
                new SqlRelatedBusinessObjectUpload().GetRelatedBusinessObjectUploadsByParentRecId(
                    businessObjectUploadModel.BusObRecId);
            foreach (var item in relatedBusinessObjects)
            {
                item.ParentBusObPublicId = saveResponse.BusObPublicId;
                item.ParentBusObRecId = saveResponse.BusObRecId;
                new SqlRelatedBusinessObjectUpload().UpdateRelatedBusinessObjectUploads(item);
            }
        }

        /// <summary>
        /// Every stored upload row keyed by the old rec id gets the server's rec id and public id.
        /// Later lookups by the old id therefore return nothing.
        /// </summary>
        internal static void UpdateStoredUpdates(BusinessObjectUploadModel storedItem, SaveResponse uploadResult)
        {
            var uploads = new SqlBusinessObjectUpload().GetBusinessObjectUploadsByRecId(storedItem.BusObRecId);
            foreach (var item in uploads)
            {
                item.BusObRecId = uploadResult.BusObRecId;
                item.BusObPublicId = uploadResult.BusObPublicId;
                new SqlBusinessObjectUpload().UpdateBusinessObjectUploads(item);
            }
        }

        /// <summary>
        /// Does the same id swap for related-object uploads keyed by their own rec id, not by their
        /// parent's.
        /// </summary>
        internal static void UpdateStoredRelatedUpdates(RelatedBusinessObjectUploadModel relatedBusinessObject,
            RelatedSaveResponse uploadResult)
        {
            var uploads = new SqlRelatedBusinessObjectUpload().GetRelatedBusinessObjectUploadsByRecId(
                relatedBusinessObject.BusObRecId);
            foreach (var item in uploads)
            {
                item.BusObRecId = uploadResult.BusObRecId;
                item.BusObPublicId = uploadResult.BusObPublicId;
                new SqlRelatedBusinessObjectUpload().UpdateRelatedBusinessObjectUploads(item);
            }
        }

        /// <summary>
        /// Moves attachments from the old rec id to the one the server returned.
        /// StoreOrUpdateAttachment writes each changed row back.
        /// </summary>
        internal static void UpdateAttachments(string busObRecId, string saveResponseBusObRecId)
        {
            var attachments = SqlAttachments.GetAllAttachmentsByBusObRecId(busObRecId);
            foreach (var item in attachments)
            {
                item.BusObRecId = saveResponseBusObRecId;
                new SqlAttachments().StoreOrUpdateAttachment(item);
            }
        }
    }
}
