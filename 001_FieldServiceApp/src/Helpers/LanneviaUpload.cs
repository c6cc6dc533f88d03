/*
 * Sends business objects, related business objects and attachments to Lannevia through local
 * SQLite queues, so no work is lost while the device is offline. Each request is first written to
 * a queue table, keeping only dirty fields after the geolocation update. When online, the queues
 * are drained in order: new records, then new related records, then stored updates and
 * attachments. New records get server ids, and the local record, queued updates, attachments and
 * parent-related rows are handed to DataBaseUpdating with both the local and the server ids before
 * the later passes run. A row is deleted only after it uploads successfully, so failed rows stay
 * queued for the next pass. Each public entry point that reaches the server ends with
 * ServiceLogoutUserV1(false).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FFImageLoading.Helpers;
using FieldServiceApp.Helpers.Database;
using FieldServiceApp.Helpers.Sqlite.SqlClasses;
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Models;
using FieldServiceApp.Models.LanneviaBusinessObjects;
using FieldServiceApp.Models.Enum;
using FieldServiceApp.Models.ViewModels;
using FieldServiceApp.Views;
using Newtonsoft.Json;
using Xamarin.Forms;
using LanneviaBusinessObjectApi = FieldServiceApp.Helpers.LanneviaConnector.LanneviaBusinessObjectApi;
using LanneviaServiceApi = FieldServiceApp.Helpers.LanneviaConnector.LanneviaServiceApi;
using AttachmentsModel = FieldServiceApp.Helpers.Sqlite.SqlModels.AttachmentsModel;
using RelatedBusinessObjectUploadModel = FieldServiceApp.Helpers.Sqlite.SqlModels.RelatedBusinessObjectUploadModel;

namespace FieldServiceApp.Helpers
{
    public class LanneviaUpload
{
    /// <summary>
    /// Stores the attachment before checking the network, so it is queued even when offline. Both
    /// paths return true. Alerts are posted to the main thread and are not awaited.
    /// </summary>
    public bool ManualAttachmentUpload(AttachmentsModel attachmentsModel)
    {
        new SqlAttachments().StoreOrUpdateAttachment(attachmentsModel);
        if (!Connection.IsConnectivity())
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Attachment stored...",
                    "Your attachment has been stored and will be uploaded as soon as connectivity is restored.",
                    "OK").ConfigureAwait(false);
            });
            return true;
        }

        // Runs the full queue drain, not only this attachment, so earlier new records get their
        // server ids before their attachments are sent.
        ProcessNewUploads(null);
        ProcessNewRelatedUploads(null);
        UploadStoredUploads();
        UploadStoredAttachments();
        UploadStoredRelatedUploads();
        // Success is detected by the row being gone, because UploadStoredAttachments deletes each
        // attachment that uploads.
        if (!new SqlAttachments().GetAllAttachments().Any(x => x.Id == attachmentsModel.Id))
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("Attachment uploaded...", "Your attachment has successfully been uploaded to Lannevia.", "OK").ConfigureAwait(false);
            });
        }
        LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
        return true;
    }

    /// <summary>
    /// Returns a value only when ProcessNewUploads uploads a queued new item whose BusObRecId
    /// equals this request's. Otherwise it returns null, including when offline. The alert label
    /// depends on the upload type: for a summary named "Job", NewRecord gives "New Job" and an
    /// update gives "Job Update".
    /// </summary>
    public SaveResponse ManualBusinessObjectUpload(UploadType uploadType, SaveRequest saveRequest)
    {
        StoreSaveRequest(uploadType, saveRequest);
        var busOb = new SqlSummaries().GetLanneviaSummaryByBusObId(saveRequest.BusObId);
        var type = uploadType == UploadType.NewRecord ? "New " + busOb.Name : busOb.Name + " Update";
        // Offline, only new records raise the stored alert. Updates stay queued without telling
        // the user.
        if (!Connection.IsConnectivity())
        {
            if (uploadType == UploadType.NewRecord)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(type + " stored...", "Your " + busOb.Name + " has been stored and will be uploaded as soon as connectivity is restored.", "OK").ConfigureAwait(false); ;
                });
            }

            return null;
        }

        var uploadResult = ProcessNewUploads(saveRequest);
        ProcessNewRelatedUploads(null);
        UploadStoredUploads();
        UploadStoredAttachments();
        UploadStoredRelatedUploads();
        if (uploadResult != null && uploadType == UploadType.NewRecord)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(type + " uploaded...", "Your " + busOb.Name + " " + uploadResult.BusObPublicId + " has successfully been uploaded to Lannevia.", "OK").ConfigureAwait(false); ;
            });
        }
        LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
        return uploadResult;
    }

    /// <summary>
    /// With an empty group, the summary is looked up by BusObId. Otherwise the named summary must
    /// be a group, and its child with this BusObId is used. SingleOrDefault throws if two children
    /// share the BusObId.
    /// </summary>
    public RelatedSaveResponse ManualRelatedBusinessObjectUpload(UploadType uploadType,
        RelatedSaveRequest relatedSaveRequest, string group)
    {
        StoreRelatedSaveRequest(uploadType, relatedSaveRequest);
        Summary busOb = null;
        if (string.IsNullOrEmpty(group))
        {
            busOb = new SqlSummaries().GetLanneviaSummaryByBusObId(relatedSaveRequest.BusObId);
        }
        else
        {
            var summary = new SqlSummaries().GetLanneviaSummaryByName(group);
            if (summary != null && summary.Group == true)
            {
                busOb = summary.GroupSummaries.SingleOrDefault(x => x.BusObId == relatedSaveRequest.BusObId);
            }
        }
        // The request was already stored above, so returning here still leaves it queued for a
        // later sync.
        if (busOb == null)
        {
            return null;
        }
        var type = uploadType == UploadType.NewRecord ? "New " + busOb.Name : busOb.Name + " Update";
        if (!Connection.IsConnectivity())
        {
            if (uploadType == UploadType.NewRecord)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert(type + " stored...", "Your " + busOb.Name + " has been stored and will be uploaded as soon as connectivity is restored.", "OK").ConfigureAwait(false); ;
                });
            }

            return null;
        }
        ProcessNewUploads(null);
        // The result comes from the new-related pass, matched on BusObRecId. Unrelated queued
        // business objects are processed first.
        var uploadResult = ProcessNewRelatedUploads(relatedSaveRequest);
        UploadStoredUploads();
        UploadStoredAttachments();
        UploadStoredRelatedUploads();
        if (uploadResult != null && uploadType == UploadType.NewRecord)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(type + " uploaded...", "Your " + busOb.Name + " " + uploadResult?.BusObPublicId + " has successfully been uploaded to Lannevia.", "OK").ConfigureAwait(false);
            });
        }
        LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
        return uploadResult;
    }

    /// <summary>
    /// Replaces the shared token with an empty TokenResponse before any server call. UploadNew
    /// calls ServiceLogoutUserV1 partway through, yet the later passes still run. The overlay shows
    /// each stage and is hidden again before the final logout.
    /// </summary>
    public void ManualSynchronise(LanneviaObjects lanneviaObjects)
    {
        if (!Connection.IsConnectivity())
        {
            return;
        }
        ActiveTokenResponse.Instance = new TokenResponse();
        SetScreenMessages(true, "Manual Synchronizing... ", "Uploading new items...");
        UploadNew();
        SetScreenMessages(true, "Manual Synchronizing... ", "Uploading updated items...");
        UploadStoredUploads();
        SetScreenMessages(true, "Manual Synchronizing...", "Uploading related items...");
        UploadStoredRelatedUploads();
        SetScreenMessages(true, "Manual Synchronizing...", "Uploading attachments...");
        UploadStoredAttachments();
        // After uploading, the local objects are refreshed through UpdateObjects with a fresh
        // Incident.
        lanneviaObjects.UpdateObjects(new Incident());
        // The timestamp uses a day/month/year pattern with a 24-hour time, split by " | ".
        Toolbar.Instance.ToolBarBindingModel.LastSynchronized = string.Format(DateTime.Now.ToString("dd/MM/yy | HH:mm"), CultureInfo.GetCultureInfo(StaticData.ActiveServiceInfo.CsmCulture));
        SetScreenMessages(false, null, null);
        LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
    }

    /// <summary>
    /// Follows the same steps as ManualSynchronise but with no overlay and no token reset. It
    /// refreshes the object held by SelectedObject rather than one passed in.
    /// </summary>
    public void AutomaticSynchronise()
    {
        if (!Connection.IsConnectivity())
        {
            return;
        }
        UploadNew();
        UploadStoredUploads();
        UploadStoredRelatedUploads();
        UploadStoredAttachments();
        SelectedObject.Instance.LanneviaObject.UpdateObjects(new Incident());
        Toolbar.Instance.ToolBarBindingModel.LastSynchronized = string.Format(DateTime.Now.ToString("dd/MM/yy | HH:mm"));
        LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
    }

    /// <summary>
    /// Returns false only when offline. Failures on single items do not change the result, because
    /// failed rows stay queued.
    /// </summary>
    public bool UploadNew()
    {
        if (!Connection.IsConnectivity())
        {
            return false;
        }
        ProcessNewUploads(null);
        ProcessNewRelatedUploads(null);
        LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);
        return true;
    }

    /// <summary>
    /// Switches all overlay flags together. Calling it with false and nulls hides the overlay and
    /// clears its text.
    /// </summary>
    private static void SetScreenMessages(bool display, string message, string progress)
    {
        RootPageViewModel.Instance.ProgressVisible = display;
        RootPageViewModel.Instance.ActivityVisible = display;
        RootPageViewModel.Instance.OverlayVisible = display;
        RootPageViewModel.Instance.ProgressValue = progress;
        RootPageViewModel.Instance.MessageValue = message;
        RootPageViewModel.Instance.MessageVisible = display;
    }



    /// <summary>
    /// A null request is ignored. .Result blocks until GeoLocations.Update finishes, and that
    /// update runs before the dirty filter, so any field it marks dirty is kept.
    /// </summary>
    private static void StoreRelatedSaveRequest(UploadType uploadType,
        RelatedSaveRequest relatedSaveRequest)
    {
        if (relatedSaveRequest == null)
        {
            return;
        }
        relatedSaveRequest.Fields = GeoLocations.Update(relatedSaveRequest.Fields).Result;
        relatedSaveRequest.Fields = ClearUnusedFields(relatedSaveRequest.Fields);
        new SqlRelatedBusinessObjectUpload().StoreRelatedBusinessObjectsUploads(
            relatedSaveRequest, uploadType);
    }

    /// <summary>
    /// Only fields whose Dirty is true survive. An input with no dirty fields stores an empty field
    /// list.
    /// </summary>
    private static List<FieldTemplateItem> ClearUnusedFields(List<FieldTemplateItem> fields)
    {
        return fields.Where(field => field.Dirty == true).ToList();
    }

    public static void StoreSaveRequest(UploadType uploadType, SaveRequest saveRequest)
    {
        if (saveRequest == null)
        {
            return;
        }
        saveRequest.Fields = GeoLocations.Update(saveRequest.Fields).Result;
        saveRequest.Fields = ClearUnusedFields(saveRequest.Fields);
        new SqlBusinessObjectUpload().StoreBusinessObjectsUploads(
            saveRequest, uploadType);
    }

    /// <summary>
    /// Rewrites the locally cached object from its temporary record id to the server's record and
    /// public ids. Nothing happens if no local object has the temporary id.
    /// </summary>
    private static void UpdateDatabaseObject(string tempBusObRecId, string busObRecId, string busObPublicId)
    {
        var data = new SqlBusinessObject().GetLanneviaBusinessObjectByBusObRecId(tempBusObRecId);
        if (data == null)
        {
            return;
        }
        data.BusObRecId = busObRecId;
        data.BusObPublicId = busObPublicId;
        new SqlBusinessObject().StoreOrUpdateLanneviaObject(data);
    }

    /// <summary>
    /// Only a null result counts as failure here, and that row is kept for the next pass. Offset
    /// and TotalSize are sent as stored.
    /// </summary>
    private static void UploadStoredAttachments()
    {
        //upload any attachments to Lannevia which previously failed to upload
        var attachments = new SqlAttachments().GetAllAttachments();
        foreach (var attachment in attachments)
        {
            var uploadResult = LanneviaBusinessObjectApi.Instance.BusinessObjectUploadBusinessObjectAttachmentByIdAndRecIdV1(attachment.Body, attachment.FileName, attachment.BusObId, attachment.BusObRecId, attachment.Offset, attachment.TotalSize);
            if (uploadResult == null)
            {
                continue;
            }

            new SqlAttachments().DeleteAttachment(attachment);
        }
    }

    /// <summary>
    /// The request is sent with empty record ids. The stored row still holds the local temporary
    /// rec id, which ProcessNewRelatedUploads uses for matching and remapping.
    /// </summary>
    private static RelatedSaveResponse UploadStoredNewRelatedUploads(RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
    {
        var relatedSaveRequest = CreateRelatedSaveRequest(relatedBusinessObjectUploadModel);
        relatedSaveRequest.BusObPublicId = string.Empty;
        relatedSaveRequest.BusObRecId = string.Empty;
        var relatedSaveResponse =
            LanneviaBusinessObjectApi.Instance.BusinessObjectSaveRelatedBusinessObjectV1(relatedSaveRequest);
        // A HasError of null counts as success. Only an explicit true, or no response, returns
        // null.
        if (relatedSaveResponse == null || (relatedSaveResponse.HasError != null && relatedSaveResponse.HasError.Value))
        {
            return null;
        }
        return relatedSaveResponse;
    }

    private static SaveResponse UploadStoredNewUploads(BusinessObjectUploadModel storedItem)
    {
        // Copies the queued item without BusObRecId or BusObPublicId, so the save request built
        // from it carries no record ids.
        var busOb = new BusinessObjectUploadModel
        {
            BusObId = storedItem.BusObId,
            CacheKey = storedItem.CacheKey,
            CacheScope = storedItem.CacheScope,
            Id = storedItem.Id,
            Fields = storedItem.Fields,
            Persist = storedItem.Persist,
            UploadType = storedItem.UploadType
        };
        var uploadResult = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(SqlBusinessObjectUpload.CreateSaveRequest(busOb));
        if (uploadResult == null || (uploadResult.HasError != null && uploadResult.HasError.Value))
        {
            return null;
        }
        return uploadResult;
    }

    /// <summary>
    /// Sends every queued related row and deletes each one the server accepts. Rejected rows remain
    /// for the next pass.
    /// </summary>
    private static void UploadStoredRelatedUploads()
    {
        var relatedBusinessObjectUploadModels =
            new SqlRelatedBusinessObjectUpload().GetAllRelatedBusinessObjectUploads();
        foreach (var storedItem in relatedBusinessObjectUploadModels)
        {
            var relatedSaveRequest = CreateRelatedSaveRequest(storedItem);
            var uploadResult =
                LanneviaBusinessObjectApi.Instance.BusinessObjectSaveRelatedBusinessObjectV1(relatedSaveRequest);
            if (uploadResult == null || (uploadResult.HasError != null && uploadResult.HasError.Value))
            {
                continue;
            }

            new SqlRelatedBusinessObjectUpload().DeleteRelatedBusinessObjectUploads(storedItem);
        }
    }

    /// <summary>
    /// Sends every queued business object row, keeping any that return null or HasError true.
    /// </summary>
    private static void UploadStoredUploads()
    {
        var businessObjectUploads = new SqlBusinessObjectUpload().GetAllBusinessObjectUploads();
        foreach (var storedItem in businessObjectUploads)
        {
            var uploadResult = LanneviaBusinessObjectApi.Instance.BusinessObjectSaveBusinessObjectV1(SqlBusinessObjectUpload.CreateSaveRequest(storedItem));
            if (uploadResult == null || (uploadResult.HasError != null && uploadResult.HasError.Value))
            {
                continue;
            }

            new SqlBusinessObjectUpload().DeleteBusinessObjectUploads(storedItem);
        }
    }

    /// <summary>
    /// Uploads queued new related records and returns the response for the one whose stored
    /// BusObRecId matches the request. It returns null when the request is null or nothing matched.
    /// If several rows match, the last one wins.
    /// </summary>
    private static RelatedSaveResponse ProcessNewRelatedUploads(RelatedSaveRequest relatedSaveRequest)
    {
        var newRelatedBusinessObjectUploads = new SqlRelatedBusinessObjectUpload().GetAllNewRelatedBusinessObjectUploads();
        RelatedSaveResponse uploadResult = null;
        foreach (var storedItem in newRelatedBusinessObjectUploads)
        {
            var relatedSaveResponse = UploadStoredNewRelatedUploads(storedItem);
            if (relatedSaveResponse == null)
            {
                continue;
            }
            // The row is deleted before its dependants are remapped, so those calls use the
            // in-memory storedItem and not the table.
            new SqlRelatedBusinessObjectUpload().DeleteRelatedBusinessObjectUploads(storedItem);
            if (relatedSaveRequest != null && storedItem.BusObRecId == relatedSaveRequest.BusObRecId)
            {
                uploadResult = relatedSaveResponse;
            }
            DataBaseUpdating.UpdateStoredRelatedUpdates(storedItem, relatedSaveResponse);
            // Attachments queued under the temporary rec id are handed over with the server's rec
            // id.
            DataBaseUpdating.UpdateAttachments(storedItem.BusObRecId, relatedSaveResponse.BusObRecId);
        }
        return uploadResult;
    }

    /// <summary>
    /// Works like ProcessNewRelatedUploads, but also updates the local object and parent-related
    /// items for each new record the server accepts.
    /// </summary>
    private static SaveResponse ProcessNewUploads(SaveRequest saveRequest)
    {
        var newBusinessObjectUploads = new SqlBusinessObjectUpload().GetAllNewBusinessObjectUploads();
        SaveResponse uploadResult = null;
        foreach (var storedItem in newBusinessObjectUploads)
        {
            var saveResponse = UploadStoredNewUploads(storedItem);
            if (saveResponse == null)
            {
                continue;
            }
            new SqlBusinessObjectUpload().DeleteBusinessObjectUploads(storedItem);
            // Uses the stored temporary rec id to find the local object, and the response ids to
            // replace it.
            UpdateDatabaseObject(storedItem.BusObRecId, saveResponse.BusObRecId,
                saveResponse.BusObPublicId);
            if (saveRequest != null && storedItem.BusObRecId == saveRequest.BusObRecId)
            {
                uploadResult = saveResponse;
            }
            DataBaseUpdating.UpdateStoredUpdates(storedItem, saveResponse);
            DataBaseUpdating.UpdateAttachments(storedItem.BusObRecId, saveResponse.BusObRecId);
            DataBaseUpdating.UpdateParentRelatedItems(storedItem, saveResponse);
        }
        return uploadResult;
    }

    /// <summary>
    /// Rebuilds a related save request from a queued row, with both public ids left null.
    /// ParentBusObId is kept only when Fields is non-empty. Fields must hold JSON, because
    /// DeserializeObject throws on null.
    /// </summary>
    public static RelatedSaveRequest CreateRelatedSaveRequest(RelatedBusinessObjectUploadModel relatedBusinessObjectUploadModel)
    {
        return new RelatedSaveRequest
        {
            BusObRecId = relatedBusinessObjectUploadModel?.BusObRecId,
            BusObId = relatedBusinessObjectUploadModel?.BusObId,
            BusObPublicId = null,
            CacheKey = relatedBusinessObjectUploadModel?.CacheKey,
            Fields = JsonConvert.DeserializeObject<List<FieldTemplateItem>>(relatedBusinessObjectUploadModel?.Fields),
            ParentBusObId = !string.IsNullOrEmpty(relatedBusinessObjectUploadModel?.Fields) ? relatedBusinessObjectUploadModel?.ParentBusObId : null,
            ParentBusObPublicId = null,
            ParentBusObRecId = relatedBusinessObjectUploadModel?.ParentBusObRecId,
            Persist = relatedBusinessObjectUploadModel?.Persist,
            RelationshipId = relatedBusinessObjectUploadModel?.RelationshipId,
            CacheScope = !string.IsNullOrEmpty(relatedBusinessObjectUploadModel?.CacheScope)
                ? (RelatedSaveRequest.CacheScopeEnum)Enum.Parse(typeof(RelatedSaveRequest.CacheScopeEnum), relatedBusinessObjectUploadModel.CacheScope)
                : default(RelatedSaveRequest.CacheScopeEnum)
        };
    }
}
}
