/*
 * Stores, lists and removes AttachmentsModel rows in the shared SQLite database held by
 * SqlDbBase.Instance. The table is created both in the constructor and in the static lookup,
 * because that lookup can run without any instance being built.
 */
using FieldServiceApp.Helpers.Sqlite.SqlModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldServiceApp.Helpers.Sqlite.SqlClasses
{
    public class SqlAttachments
    {
        public SqlAttachments()
        {
            SqlDbBase.Instance.DatabaseConnection.CreateTable<AttachmentsModel>();
        }

        public static List<AttachmentsModel> GetAllAttachmentsByBusObRecId(string busObRecId)
        {
            // A static call never runs the constructor, so the table is ensured here and the query
            // cannot hit a missing table.
            SqlDbBase.Instance.DatabaseConnection.CreateTable<AttachmentsModel>();
            return SqlDbBase.Instance.DatabaseConnection.Table<AttachmentsModel>().Where(x => x.BusObRecId == busObRecId)
                .OrderBy(x => x.Id).ToList();
        }

        public int StoreOrUpdateAttachment(AttachmentsModel lanneviaAttachmentsModel)
        {
            // Update matches on the primary key and returns the number of rows changed; any result
            // other than one, such as zero for a record not yet stored, falls through to Insert.
            var updatedRows = SqlDbBase.Instance.DatabaseConnection.Update(lanneviaAttachmentsModel, typeof(AttachmentsModel));

            if (updatedRows == 1)
                return updatedRows;

            return SqlDbBase.Instance.DatabaseConnection.Insert(lanneviaAttachmentsModel, typeof(AttachmentsModel));

        }

        public List<AttachmentsModel> GetAllAttachments()
        {
            return SqlDbBase.Instance.DatabaseConnection.Table<AttachmentsModel>().OrderBy(x => x.Id).ToList();
        }

        public int DeleteAttachment(AttachmentsModel lanneviaAttachmentsModel)
        {
            try
            {
                return SqlDbBase.Instance.DatabaseConnection.Delete(lanneviaAttachmentsModel);
            }
            catch (Exception ex)
            {
                // Logs the error to the console, then rethrows with the original stack so callers
                // still see the failure.
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
