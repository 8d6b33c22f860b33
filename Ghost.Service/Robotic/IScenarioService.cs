/*
 * Declares the scenario contract: create, update and delete, listing by robot and tag filters with
 * or without paging, and archived versions with switching of the active one. It also covers node
 * models, owner and robot relations, files keyed by Guid and dashboard metrics. Members return
 * Result or Result<T>. The members that change scenarios, owners or robot links, or that delete a
 * file, carry AuditLog, while CreateScenarioFile does not.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Flow;
using Ghost.Model.Robotic;
using Ghost.Model.Work;
using System;
using System.Collections.Generic;

namespace Ghost.Service.Robotic
{
    public interface IScenarioService
    {
        [AuditLog]
        Result Create(ScenarioCreateModel model);

        [AuditLog]
        Result Update(ScenarioUpdateModel model);

        /// <summary>
        /// Like the robot listing, this overload filters with nullable id lists, whereas
        /// GetScenariosWithPagination takes non-nullable lists and a search text.
        /// </summary>
        Result<IEnumerable<ScenarioListModel>> GetScenarios(int pageNumber, List<int?> selectedRobotIds, List<int?> selectedTagIds);
        Result<IEnumerable<ScenarioNameListModel>> GetScenarioNames();
        Result<IEnumerable<ScenarioNameListModel>> GetScenarioNamesByRobot(int robotId);

        Result<PageableModel<ScenarioListModel>> GetScenariosWithPagination(int pageNumber, int pageSize, string searchText, List<int> selectedRobotIds, List<int> selectedTagIds);
        Result<ScenarioUpdateModel> Get(int id);
        Result<List<ScenarioListModel>> GetAll();
        Result<string> GetScenarioByName(string name);
        [AuditLog]
        Result Delete(int id);
        /// <summary>
        /// Lists all archived versions of one scenario; pageNumber is not used.
        /// </summary>
        Result<IEnumerable<ScenarioListModel>> GetArchivedScenarios(int pageNumber, int scenarioId);
        [AuditLog]
        Result UpdateActiveScenario(int selectedScenarioId);

        /// <summary>
        /// The node list is requested by id together with an isArchived flag.
        /// </summary>
        Result<List<NodeModel>> GetNodeModel(int id, bool isArchived);
        Result<ScenarioOwnerModel> GetOwnerList(int id);
        /// <summary>
        /// Returns the same ScenarioOwnerModel type as GetOwnerList for the same id parameter.
        /// </summary>
        Result<ScenarioOwnerModel> GetOwnerListForOrchestrator(int id);
        [AuditLog]
        Result UpdateOwners(int id, int[] selectedIds, string description);
        Result<List<ScenarioFileListModel>> GetScenarioFiles(int id);
        Result CreateScenarioFile(int scenarioId, List<ScenarioFileListModel> fileDetails);
        Result<ScenarioFileListModel> GetFileDetails(Guid fileId);
        [AuditLog]
        Result DeleteScenarioFile(Guid fileId);
        Result<RobotScenarioRelationModel> GetRobotOwnerList(int id);
        /// <summary>
        /// Unlike UpdateOwners, this takes no description.
        /// </summary>
        [AuditLog]
        Result UpdateRobotOwners(int id, int[] selectedIds);
        /// <summary>
        /// GetScenariosForRobot takes a single int, while GetScenariosForRobots takes its robot ids
        /// as one string; both carry a forOrchestrator flag.
        /// </summary>
        Result<IEnumerable<ScenarioListModel>> GetScenariosForRobot(int robotId, bool forOrchestrator);
        Result<IEnumerable<ScenarioListModel>> GetScenariosForRobots(string robotIds, bool forOrchestrator);
        /// <summary>
        /// The per-scenario and all-scenario dashboard calls return the same ScenarioDashboardModel
        /// type.
        /// </summary>
        Result<ScenarioDashboardModel> GetScenarioDashboardMetrics(int id);
        Result<ScenarioDashboardModel> GetAllScenarioDashboardMetrics();
        Result<Dictionary<string, string>> GetScenariosDictionary();
	}
}
