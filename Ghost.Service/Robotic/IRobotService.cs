/*
 * Declares the contract for robot operations. It covers editing, deleting and listing robots,
 * registering one from a handshake model, and triggering and stopping runs. It also covers owner
 * and scenario relations, reports, job calendars and status lists. Every member returns a Result
 * or Result<T> wrapper rather than a bare value, so callers read both outcome and payload from it.
 * Update, Delete, Register, UpdateOwners, UpdateScenarioOwners and UpdateScenarioNotification
 * carry the AuditLog attribute, while Trigger, ServiceTrigger, Stop and UpdateLastRuntime do not.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Enums;
using Ghost.Core.Extensions;
using Ghost.Core.Helpers;
using Ghost.Core.Types;
using Ghost.Entity.Enums;
using Ghost.Model.Common;
using Ghost.Model.Robot;
using Ghost.Model.Robotic;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Robotic
{
    public interface IRobotService
    {
        [AuditLog]
        Result Update(RobotUpdateModel model);
        [AuditLog]
        Result Delete(int id);
        /// <summary>
        /// GetRobots takes nullable tag ids and only a page number. GetRobotsWithPagination takes
        /// non-nullable ids plus a page size and a search text, and returns a PageableModel.
        /// </summary>
        Result<IEnumerable<RobotListModel>> GetRobots(int pageNumber, List<int?> selectedTagIds);
        Result<PageableModel<RobotListModel>> GetRobotsWithPagination(int pageNumber, int pageSize, string searchText, List<int> selectedTagIds);
        Result<IEnumerable<NameValueModel>> GetRobotNamesOnly();
        Result<IEnumerable<NameValueModel>> GetRPARobotNamesOnly();
        Result<RobotUpdateModel> Get(int id);
        Result<RobotType> GetRobotType(int id);
        Result<List<RobotListModel>> GetAll();
        /// <summary>
        /// Register, UpdateLastRuntime and UpdateProductKeyIfNull all take the same fully qualified
        /// HandshakeModel.
        /// </summary>
        [AuditLog]
        Result<RobotListModel> Register(Ghost.Model.Robotic.Robot.HandshakeModel model);

        Result UpdateLastRuntime(Ghost.Model.Robotic.Robot.HandshakeModel model);
        Result UpdateProductKeyIfNull(Ghost.Model.Robotic.Robot.HandshakeModel model);
        /// <summary>
        /// Trigger and ServiceTrigger share one parameter type, while Stop identifies its robot by
        /// id together with a tenant name.
        /// </summary>
        Result Trigger(TriggerScenarioModel model);
        Result ServiceTrigger(TriggerScenarioModel model);
        Result Stop(int robotId, string tenantName);
        Result<RobotProfileModel> GetRobotProfile(int id);
        Result CreateRobotAction(Ghost.Model.Robotic.Robot.RobotActionCreateModel model);
        Result<RobotOwnerModel> GetOwnerList(int id);
        /// <summary>
        /// UpdateOwners, UpdateScenarioOwners and UpdateScenarioNotification share one shape: a
        /// robot id, an array of selected ids and a description string.
        /// </summary>
        [AuditLog]
        Result UpdateOwners(int id, int[] selectedIds, string description);
        Result<RobotScenarioRelationModel> GetScenarioOwnerList(int id);
        [AuditLog]
        Result UpdateScenarioOwners(int id, int[] selectedIds, string description);
        [AuditLog]
        Result UpdateScenarioNotification(int id, int[] selectedIds, string description);
        Result<List<RobotActionListModel>> CreateReport(DateTime startTime, DateTime endTime, int robotId);
        Result<List<JobCalendarModel>> GetJobCalendarList(int robotId);
        Result<List<RobotStatusModel>> GetRobotStatusList(List<int> robotIds);
        /// <summary>
        /// The four Check members pair a robot id or a user id with a second robot id, and answer
        /// with Result&lt;bool&gt;.
        /// </summary>
        Result<bool> CheckTagsByGivenRobotIds(int robotId, int gonnaComminucateRobotId);
        Result<bool> CheckTagsByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId);
        Result<bool> CheckOwnersByGivenRobotIds(int robotId, int gonnaComminucateRobotId);
        Result<bool> CheckOwnersByGivenUserAndRobotId(int userId, int gonnaComminucateRobotId);

        Result<Dictionary<string, string>> GetRobotsDictionary();
        /// <summary>
        /// This method and GetWindowsServiceRobotList narrow their results by a machine name
        /// string.
        /// </summary>
        Result<Dictionary<string, string>> GetRobotsWindowsServiceDictionary(string machineName);
        Result<List<RobotActionListModel>> GetRobotActionListModel(Ghost.Model.Robotic.Robot.RobotActionsLogModel RobotActionsLogModel);
        Result<List<WindowsServiceRobotModel>> GetWindowsServiceRobotList(string machineName);
    }
}
