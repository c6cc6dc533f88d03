using System;
using System.Threading.Tasks;
using FieldServiceApp.Models.ViewModels;

using FieldServiceApp.Helpers.Swagger.Model;
using FieldServiceApp.Resources.Localization.Services;
using FieldServiceApp.Resources.Localization;
using FieldServiceApp.Resources.Services;
using FieldServiceApp.Resources.Http;
using FieldServiceApp.Services.ApiServices;

namespace FieldServiceApp.Resources.ApiServices
{
    public static class FocApiService
    {
        #region id_196m2_CheckCustomerComment

        public static async Task<CheckCustomerCommentResponse> CheckCustomerComment(BusinessObject busObInfoCus)
        {
            CheckCustomerCommentResponse checkCustomerCommentResponse = new CheckCustomerCommentResponse();

            string focApi = "id_196m2_CheckCustomerComment";

            checkCustomerCommentResponse = await ApiService.InvokeLambda<CheckCustomerCommentResponse>(focApi,

             // Request
             new
             {
                 idstr_customerRecId = busObInfoCus.BusObRecId,
                 idstr_busobNameCompanyComment = Settings.Foc_Customer_BusObName,
                 idstr_fieldNameCompanyComment = Settings.Foc_Customer_FieldName,
                 LanguageId = Settings.LanguageId,
             });

            return checkCustomerCommentResponse;
        }

        #endregion

        #region id_14gh3_GetKeyValueFromCommon

        public static async Task<GetKeyValueFromCommonResponse> GetKeyValueFromCommon(string commonBusObName, string commonRecId, string commonFieldName)
        {
            GetKeyValueFromCommonResponse getKeyValueFromCommonResponse = new GetKeyValueFromCommonResponse();

            string focApi = "id_14gh3_GetKeyValueFromCommon";

            getKeyValueFromCommonResponse = await ApiService.InvokeLambda<GetKeyValueFromCommonResponse>(focApi,
             new
             {
                 idstr_foc_commonBusObName = commonBusObName,
                 idstr_foc_commonRecId = commonRecId,
                 idstr_foc_commonFieldName = commonFieldName
             });

            return getKeyValueFromCommonResponse;
        }

        #endregion
    }
}
