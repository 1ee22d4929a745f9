/*
 * Async contract for alert data. It covers listing alerts for a portfolio, site and login, reading
 * an alert's comment history, acknowledging an alert with a comment and date, setting temporary or
 * suggested thresholds, and fetching alarm setup and single-alert details. The update methods
 * return an int whose meaning this contract does not define.
 */
using TorreRa.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorreRa.Interfaces
{
    public interface IEcoAlertsAPI
	{
		Task<List<EcoAlertsDataModel>> GetAlerts(int portfolioId, string siteRefNo, int loginId);
		Task<List<CommentsHistoryModel>> GetCommentHistory(int alertId);
		Task<int> UpdateAlert(int alertId, bool IsAcknowledged, string Comment, int loginId, DateTime AcknowledgedDate);
		Task<int> UpdateTemporaryTheshold(int AlertId, DateTime ValidFromDate, DateTime ValidToDate, float NewThreshold, int loginId);
		Task<AlertThreshold> GetTemporaryThreshold(int AlertId);
		Task<RennerenSummaryModel> GetRennerenSummary(int portfolioId, string siteRefNo, int loginId);
		Task<int> UpdateSuggestedTheshold(int AlertId, double NewThreshold, int loginId);
		Task<AlarmGetSetupModel> AlarmGetSetupEx(int SetupID, int LoginID);
		Task<EDGENotificationAlertModel> GetAlert_Ver1(int AlertID);
	}
}
