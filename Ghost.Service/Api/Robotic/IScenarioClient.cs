/*
 * Declares the scenario calls: listing scenarios or only their names, creating one, listing names
 * for a robot, and reading a scenario by name as a string. It also covers uploading or downloading
 * capture files and reading owners.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;
using Ghost.Model.Robotic.Scenario;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface IScenarioClient
    {
        Result<List<ScenarioListModel>> GetAll();
        Result<List<ScenarioNameListModel>> GetAllNames();
        Result Create(ScenarioCreateModel model);
        /// <summary>
        /// Returns the same ScenarioNameListModel shape as GetAllNames, narrowed to one robot id.
        /// </summary>
        Result<List<ScenarioNameListModel>> GetScenariosForRobot(int robotId);
        Result<string> GetScenarioByName(string name);
        Result UploadScenarioCaptures(List<ScenarioCaptureModel> model);
        Result DownloadScenarioCaptures(List<string> fileNames);
        Result<ScenarioOwnerModel> GetOwnerList(int scenarioId);
    }
}
