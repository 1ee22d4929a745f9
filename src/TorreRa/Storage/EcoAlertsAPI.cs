/*
 * Wraps the alert, comment, threshold, summary and alarm-setup endpoints of a web API. Every
 * method takes the same path: it builds a relative URL from its arguments and sends it through a
 * new WebApiCall. It then reads the response body as a string and deserializes it with Json.NET
 * into the return type. When DoApiCall yields null, each method returns its starting value: an
 * empty list, a new model or 0. Only UpdateAlert and GetRennerenSummary catch exceptions; the
 * other methods let failures reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using TorreRa.Interfaces;
using TorreRa.Models;
using Newtonsoft.Json;

namespace TorreRa.Storage
{
    public class EcoAlertsAPI : IEcoAlertsAPI
    {
        IStorageAPI ApiStorage;

        public EcoAlertsAPI(IStorageAPI apiStorage)
        {
            ApiStorage = apiStorage;
        }

        /// <summary>
        /// Returns the deserialized list, or an empty list when there is no response; a JSON body
        /// of null deserializes to null and is returned as is.
        /// </summary>
        public async Task<List<EcoAlertsDataModel>> GetAlerts(int portfolioId, string siteRefNo, int loginId)
        {
            string Details = string.Empty;
            var alerts = new List<EcoAlertsDataModel>();
            // siteRefNo is inserted unescaped, so it must not contain characters such as & or
            // spaces.
            var relativeUrl = $"api/EcoAlertsApi?portfolioId={portfolioId}&siteRefNo={siteRefNo}&loginId={loginId}";
            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                Details = await apiResult.Content.ReadAsStringAsync();
                alerts = JsonConvert.DeserializeObject<List<EcoAlertsDataModel>>(Details);
            }

            return alerts;
        }

        public async Task<List<CommentsHistoryModel>> GetCommentHistory(int alertId)
        {
            string Details = string.Empty;
            var comments = new List<CommentsHistoryModel>();
            // The flag values are fixed for every call: showCommnets is true and showHistorySetup
            // is false.
            var relativeUrl = $"api/EcoCommentsHistory?alertId={alertId}&showCommnets=true&showHistorySetup=false";

            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                Details = await apiResult.Content.ReadAsStringAsync();
                comments = JsonConvert.DeserializeObject<List<CommentsHistoryModel>>(Details);
            }

            return comments;
        }

        /// <summary>
        /// Returns the int the endpoint replies with, e.g. a body of 1 gives 1. returnMessage stays
        /// 0 when there is no response, and the catch returns it unchanged, so a failed request or
        /// parse also yields 0.
        /// </summary>
        public async Task<int> UpdateAlert(int alertId, bool IsAcknowledged, string Comment, int loginId, DateTime AcknowledgedDate)
        {
            int returnMessage = 0;
            try
            {

                // The comment is escaped because it is free text; an empty comment is sent when it
                // is null. The date uses a 12-hour clock with AM/PM, e.g. 14:05 becomes "02:05:00
                // PM", in the invariant culture whatever the device's culture.
                var relativeUrl = $"api/EcoAlertsApi?alertId={alertId}&isAcknowledged={IsAcknowledged}&comments={Uri.EscapeDataString(Comment ?? string.Empty)}&loginId={loginId}&acknowledgedDate={AcknowledgedDate.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture)}";
                var webApiCall = new WebApiCall();
                var apiResult = await webApiCall.DoApiCall(relativeUrl);

                if (apiResult != null)
                {
                    var Details = await apiResult.Content.ReadAsStringAsync();
                    returnMessage = JsonConvert.DeserializeObject<int>(Details);
                }

                return returnMessage;
            }
            catch (System.Exception)
            {
                return returnMessage;
            }
        }

        /// <summary>
        /// Has no try block: a network or parse failure propagates to the caller, while a null
        /// response gives 0.
        /// </summary>
        public async Task<int> UpdateTemporaryTheshold(int AlertId, DateTime ValidFromDate, DateTime ValidToDate, float NewThreshold, int loginId)
        {
            int returnMessage = 0;
            // NewThreshold and the dates are formatted in the invariant culture, so 1.5 is sent as
            // "1.5". The dates are not escaped, so their spaces go into the URL as written.
            var relativeUrl = $"api/EcoAlertsApi?AlertId={AlertId}&ValidFromDate={ValidFromDate.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture)}&ValidToDate={ValidToDate.ToString("dd/MM/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture)}&NewThreshold={NewThreshold.ToString(CultureInfo.InvariantCulture)}&loginId={loginId}";
            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                var Details = await apiResult.Content.ReadAsStringAsync();
                returnMessage = JsonConvert.DeserializeObject<int>(Details);
            }

            return returnMessage;
        }

        /// <summary>
        /// Follows UpdateTemporaryTheshold with only the threshold and login; a null response
        /// returns 0 and exceptions propagate.
        /// </summary>
        public async Task<int> UpdateSuggestedTheshold(int AlertId, double NewThreshold, int loginId)
        {
            int returnMessage = 0;
            // The double is formatted in the invariant culture, as in UpdateTemporaryTheshold.
            var relativeUrl = $"api/EcoAlertsApi?AlertId={AlertId}&NewThreshold={NewThreshold.ToString(CultureInfo.InvariantCulture)}&loginId={loginId}";
            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                var Details = await apiResult.Content.ReadAsStringAsync();
                returnMessage = JsonConvert.DeserializeObject<int>(Details);
            }

            return returnMessage;
        }

        /// <summary>
        /// Uses the same EcoAlertsApi path as the updates, with AlertId as the only parameter. A
        /// null response returns an empty AlertThreshold, not null.
        /// </summary>
        public async Task<AlertThreshold> GetTemporaryThreshold(int AlertId)
        {
            string Details = string.Empty;
            var threshold = new AlertThreshold();
            var relativeUrl = $"api/EcoAlertsApi?AlertId={AlertId}";

            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                Details = await apiResult.Content.ReadAsStringAsync();
                threshold = JsonConvert.DeserializeObject<AlertThreshold>(Details);
            }

            return threshold;
        }

        /// <summary>
        /// The empty catch swallows any failure and returns a new RennerenSummaryModel, which the
        /// caller cannot tell apart from a summary with default values.
        /// </summary>
        public async Task<RennerenSummaryModel> GetRennerenSummary(int portfolioId, string siteRefNo, int loginId)
        {
            string Details = string.Empty;
            RennerenSummaryModel RennerenSummary = new RennerenSummaryModel();
            try
            {
                var relativeUrl = $"api/RennerenSummary?portfolioId={portfolioId}&siteRefNo={siteRefNo}&loginId={loginId}";
                var webApiCall = new WebApiCall();
                var apiResult = await webApiCall.DoApiCall(relativeUrl);

                if (apiResult != null)
                {
                    Details = await apiResult.Content.ReadAsStringAsync();
                    RennerenSummary = JsonConvert.DeserializeObject<RennerenSummaryModel>(Details);
                }
            }
            catch
            {
            }

            return RennerenSummary;
        }

        /// <summary>
        /// Returns a new AlarmGetSetupModel when there is no response; exceptions propagate.
        /// </summary>
        public async Task<AlarmGetSetupModel> AlarmGetSetupEx(int SetupID, int LoginID)
        {
            string Details = string.Empty;
            var alarmSetup = new AlarmGetSetupModel();
            var relativeUrl = $"api/AlarmGetSetupEx?SetupID={SetupID}&LoginID={LoginID}";

            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                Details = await apiResult.Content.ReadAsStringAsync();
                alarmSetup = JsonConvert.DeserializeObject<AlarmGetSetupModel>(Details);
            }

            return alarmSetup;
        }

        /// <summary>
        /// Returns a new EDGENotificationAlertModel when there is no response; exceptions
        /// propagate.
        /// </summary>
        public async Task<EDGENotificationAlertModel> GetAlert_Ver1(int AlertID)
        {
            string Details = string.Empty;
            var alert = new EDGENotificationAlertModel();
            var relativeUrl = $"api/Alert_Ver1?AlertID={AlertID}";

            var webApiCall = new WebApiCall();
            var apiResult = await webApiCall.DoApiCall(relativeUrl);

            if (apiResult != null)
            {
                Details = await apiResult.Content.ReadAsStringAsync();
                alert = JsonConvert.DeserializeObject<EDGENotificationAlertModel>(Details);
            }

            return alert;
        }

    }
}
