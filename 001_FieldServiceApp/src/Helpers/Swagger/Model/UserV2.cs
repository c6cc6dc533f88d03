using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace FieldServiceApp.Helpers.Swagger.Model
{
    /// <summary>
    /// A Lannevia user with the fields of its UserInfo record; also the SQLite table of the application user.
    /// </summary>
    [DataContract]
    public class UserV2
    {
        #region Properties
        /// <summary>
        /// The record id of the user's UserInfo record.
        /// </summary>
        [PrimaryKey]
        [DataMember(Name = "recordId")]
        public string RecordId { get; set; }

        /// <summary>
        /// The login id of the user.
        /// </summary>
        [DataMember(Name = "loginId")]
        public string UserName { get; set; }

        /// <summary>
        /// SQLite skips Fields and Teams and stores them as JSON in FieldString and TeamString.
        /// Password and Avatar have no DataMember, so API JSON leaves them null and only the app
        /// sets them.
        /// </summary>
        [Ignore]
        [DataMember(Name = "fields")]
        public List<FieldTemplateItem> Fields { get; set; }

        /// <summary>
        /// The login password (kept by the app).
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The profile picture (kept by the app).
        /// </summary>
        public byte[] Avatar { get; set; }

        /// <summary>
        /// The teams of the user (kept by the app).
        /// </summary>
        [Ignore]
        public List<Team> Teams { get; set; }

        /// <summary>
        /// The fields as JSON: the SQLite column of <see cref="Fields"/>.
        /// </summary>
        public string FieldString
        {
            get => JsonConvert.SerializeObject(Fields);
            set => Fields = value == null ? null : JsonConvert.DeserializeObject<List<FieldTemplateItem>>(value);
        }

        /// <summary>
        /// The teams as JSON: the SQLite column of <see cref="Teams"/>.
        /// </summary>
        public string TeamString
        {
            // Teams is null until the app sets it; a null list round-trips as the JSON text null.
            get => JsonConvert.SerializeObject(Teams);
            set => Teams = value == null ? null : JsonConvert.DeserializeObject<List<Team>>(value);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns the value of a field, or null when the user has no such field.
        /// </summary>
        public string ReadFieldInformation(string fieldName)
        {
            return FieldTemplateItem.Read(Fields, fieldName);
        }

        /// <summary>
        /// Sets the value of a field and marks it dirty.
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="value">The new value.</param>
        /// <param name="addIfMissing">Add the field when the user does not have it.</param>
        /// <returns>True when the field was set.</returns>
        public bool SetFieldInformation(string fieldName, string value, bool addIfMissing = false)
        {
            // The arguments are name then value, the reverse of
            // ReadResponse.SetFieldInformation(value, fieldName). Both are strings, so swapped
            // arguments still compile.
            return FieldTemplateItem.Set(Fields, fieldName, value, addIfMissing);
        }
        #endregion
    }

    /// <summary>
    /// The request to save a user: its UserInfo fields and, when not empty, a new password.
    /// </summary>
    [DataContract]
    public class UserSaveV2Request
    {
        [DataMember(Name = "busObId")]
        public string BusObId { get; set; }

        [DataMember(Name = "busObRecId")]
        public string BusObRecId { get; set; }

        [DataMember(Name = "loginId")]
        public string LoginId { get; set; }

        [DataMember(Name = "password")]
        public string Password { get; set; }

        /// <summary>
        /// These use the same FieldTemplateItem type as UserV2.Fields, with Dirty marking the
        /// changed values.
        /// </summary>
        [DataMember(Name = "userInfoFields")]
        public List<FieldTemplateItem> UserInfoFields { get; set; }
    }

    /// <summary>
    /// The result of a user save.
    /// </summary>
    [DataContract]
    public class UserSaveResponse
    {
        [DataMember(Name = "busObPublicId")]
        public string BusObPublicId { get; set; }

        [DataMember(Name = "busObRecId")]
        public string BusObRecId { get; set; }

        /// <summary>
        /// A missing flag reads as null, not false.
        /// </summary>
        [DataMember(Name = "hasError")]
        public bool? HasError { get; set; }
    }
}
