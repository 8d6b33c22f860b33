/*
 * Declares the method service. It creates, updates and deletes methods, and lists them paged or in
 * full. It reads archived versions, picks the active one, and builds node models. It also manages
 * owners and method files keyed by Guid, and reads a method by name.
 */
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Flow;
using Ghost.Model.Robotic;
using System.Collections.Generic;
using Ghost.Core.Attributes;
using System;

#pragma warning disable CS1591
namespace Ghost.Service.Robotic
{
    public interface IMethodService
    {
        /// <summary>
        /// The create, update, delete, activate, owner and file write members all carry AuditLog.
        /// </summary>
        [AuditLog]
        Result Create(MethodCreateModel model);
        [AuditLog]
        Result Update(MethodUpdateModel model);
        Result<IEnumerable<MethodListModel>> GetMethods(int pageNumber);
        Result<PageableModel<MethodListModel>> GetMethodsWithPagination(int pageNumber, int pageSize, string searchText);
        Result<MethodUpdateModel> Get(int id);
        Result<List<MethodListModel>> GetAll();
        [AuditLog]
        Result Delete(int id);
        /// <summary>
        /// Lists all past versions of one method; pageNumber is not used.
        /// </summary>
        Result<IEnumerable<MethodListModel>> GetArchivedMethods(int pageNumber, int methodId);
        /// <summary>
        /// Takes one selected method id; GetArchivedMethods lists the candidates.
        /// </summary>
        [AuditLog]
        Result UpdateActiveMethod(int selectedMethodId);
        /// <summary>
        /// isArchived chooses between the current and archived method for the given id.
        /// </summary>
        Result<List<NodeModel>> GetNodeModel(int id, bool isArchived);
        Result<MethodOwnerModel> GetOwnerList(int id);
        [AuditLog]
        Result UpdateOwners(int id, int[] selectedIds);
        /// <summary>
        /// Files are read by method id but fetched and deleted singly by Guid fileId.
        /// </summary>
        Result<List<MethodFileListModel>> GetMethodFiles(int id);
        [AuditLog]
        Result CreateMethodFile(int methodId, List<MethodFileListModel> fileDetails);
        Result<MethodFileListModel> GetFileDetails(Guid fileId);
        [AuditLog]
        Result DeleteMethodFile(Guid fileId);
        /// <summary>
        /// Returns a string in the Result; IMethodClient.GetMethodByName has the same shape.
        /// </summary>
        Result<string> GetMethodByName(string name);
    }
}
