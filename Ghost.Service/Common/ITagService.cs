/*
 * Declares the tag service. It inserts, updates and deletes tags, and reads them as a list, singly
 * or as a string dictionary. It also reads and replaces a tag's related robots, scenarios, owners
 * and definitions. Every write member carries AuditLog.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Notification;
using Ghost.Model.Common.Tag;
using System.Collections.Generic;

namespace Ghost.Service.Common
{
    public interface ITagService
    {
        [AuditLog]
        Result Insert(TagCreateModel model);
        [AuditLog]
        Result Update(TagUpdateModel model);
        [AuditLog]
        Result Delete(int id);
        /// <summary>
        /// selectAllTag is optional and defaults to null.
        /// </summary>
        Result<IEnumerable<TagListModel>> GetTags(int pageNumber, string selectAllTag = null);
        Result<TagUpdateModel> GetTag(int id);
        Result<Dictionary<string, string>> GetTagsDictionary();
        Result<TagRobotModel> GetRobotsList(int id);
        Result<TagScenarioModel> GetScenariosList(int id);
        /// <summary>
        /// Each Update member here takes a tag id and an int array of selected ids. UpdateOwners
        /// also takes a description string.
        /// </summary>
        [AuditLog]
        Result UpdateRelatedRobots(int id, int[] selectedIds);
        [AuditLog]
        Result UpdateRelatedScenarios(int id, int[] selectedIds);
        Result<TagOwnerModel> GetOwnerList(int id);
        [AuditLog]
        Result UpdateOwners(int id, int[] selectedIds, string description);
        Result<TagDefinitionModel> GetDefinitionList(int id);
        [AuditLog]
        Result UpdateDefinitions(int id, int[] selectedIds);
    }
}
