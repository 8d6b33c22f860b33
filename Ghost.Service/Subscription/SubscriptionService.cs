/*
 * Reads and updates a tenant's subscription record in the organization database with plain ADO.NET
 * through AdoHelper, always working on the row with the newest InsertedDate for that organization.
 * Both methods catch any exception, log it, and return a failed Result carrying the exception
 * message instead of throwing.
 */
using Ghost.Core.Types;
using Ghost.Model.Subscription;
using System;
using System.Data.SqlClient;

using Ghost.Core.Logging;
using Ghost.Entity.Membership;
using static Ghost.Core.Enums.EnumHelper;
using Ghost.Core.Enums;
using Ghost.Core.Data;
using Ghost.Core.Helpers;

namespace Ghost.Service.Subscription
{
    public class SubscriptionService : ISubscriptionService
    {
        private readonly ILogManager _logManager;
        public SubscriptionService(ILogManager logManager)
        {
            _logManager = logManager;
        }
        public Result<SubscriptionListModel> GetSubscriptionInfo(string tenantName)
        {
            var r = new Result<SubscriptionListModel>();
            try
            {

                AdoHelper _subscriptionAdoHelper = new AdoHelper(ConnectionStringHelper.GetForGhostOrganizationDatabase(), 300);
                // TOP 1 with ORDER BY InsertedDate DESC picks only the latest subscription, so the
                // loop below runs at most once; NOLOCK reads without taking shared locks.
                var sql = "SELECT TOP 1 * FROM Subscriptions WITH(NOLOCK) WHERE Organization = @TenantName ORDER BY InsertedDate DESC";
                var reader = _subscriptionAdoHelper.ExecDataReader(sql, "@TenantName", tenantName);
                var subscriptionModel = new SubscriptionListModel();

                // When the tenant has no row, the loop never runs and an empty model is still
                // returned with Success true.
                while (reader.Read())
                {
                    subscriptionModel.Organization = reader["Organization"].ToString();
                    // A NULL Quantity becomes 0 and a NULL UpdatedDate becomes default(DateTime);
                    // UsedQuantity and InsertedDate have no such guard, so a NULL in either throws
                    // and ends in the catch block.
                    subscriptionModel.Quantity = Convert.ToInt32(reader["Quantity"] == DBNull.Value ? 0 : Convert.ToInt32(reader["Quantity"]));
                    subscriptionModel.Size = reader["Size"].ToString();
                    subscriptionModel.UsedQuantity = Convert.ToInt32(reader["UsedQuantity"]);
                    subscriptionModel.InsertedDate = Convert.ToDateTime(reader["InsertedDate"]);
                    subscriptionModel.UpdatedDate = reader["UpdatedDate"] == DBNull.Value ? default(DateTime) : Convert.ToDateTime(reader["UpdatedDate"]);
                    // A NULL LicenseType maps to LicenseType.None; otherwise the stored value is
                    // unboxed straight to the enum.
                    subscriptionModel.LicenseType = reader["LicenseType"] == DBNull.Value ? LicenseType.None : (LicenseType)reader["LicenseType"];
                }
                _subscriptionAdoHelper.Dispose();
                r.Data = subscriptionModel;
                r.Success = true;
                r.Message = "Subscription model başarıyla getirildi.";
                return r;
            }
            catch (Exception ex)
            {
                r.Success = false;
                r.Message = ex.Message;
                _logManager.Error("Subscription model getirilirken bir hata oluştu.", ex);
            }
            return r;
        }

        public Result Update(SubscriptionListModel model)
        {
            var r = new Result();
            try
            {
                string connectionString = ConnectionStringHelper.GetForGhostOrganizationDatabase();
                // Only Organization, Size and UsedQuantity come from the caller; Quantity and
                // LicenseType are never written, and UpdatedDate is always the current time.
                SubscriptionListModel source = new SubscriptionListModel()
                {
                    Organization = model.Organization,
                    Size = model.Size,
                    UsedQuantity = model.UsedQuantity,
                    UpdatedDate = DateTime.Now
                };

                AdoHelper _subscriptionAdoHelper = new AdoHelper(connectionString, 300);
                // The subquery limits the update to the organization's newest row, the same row
                // GetSubscriptionInfo reads.
                var sql = @"UPDATE Subscriptions 
                               SET Size = @Size, UsedQuantity = @UsedQuantity, UpdatedDate = @UpdatedDate WHERE Organization = @Organization AND InsertedDate = (SELECT TOP 1 InsertedDate FROM Subscriptions WITH(NOLOCK) WHERE Organization = @Organization ORDER BY InsertedDate DESC)";
                // Success is true only when at least one row changed, so an unknown organization
                // gives false without an exception; an empty or null Size is stored as NULL.
                r.Success = _subscriptionAdoHelper.ExecNonQuery(sql,
    "@Size", string.IsNullOrEmpty(source.Size) ? (object)DBNull.Value : source.Size,
    "@UsedQuantity", source.UsedQuantity,
    "@UpdatedDate", (object)source.UpdatedDate ?? DBNull.Value,
    "@Organization", source.Organization) > 0;

                r.Message = "Subscription datası güncelleme işlemi başarılı!";
            }

            catch (Exception ex)
            {
                r.Success = false;
                r.Message = ex.Message;
                _logManager.Error("Subscription datası güncellenirken bir hata oluştu.", ex);
            }
            return r;
        }
    }
}
