/*
 * Manages stored methods: creating and versioning them, editing, soft deletion, listing with
 * owner-based visibility, per-method owners and attached file records, and parsing a method's XML
 * content into node models. Most public methods wrap their work in a try/catch and report through
 * a Result whose Success and Message carry the outcome, logging exceptions instead of rethrowing
 * them. Visibility follows one rule repeated across the queries: admins see every non-deleted
 * method, and other users see only methods whose Owners include the current user id. Versioning
 * keeps the live row in Method and copies earlier states into ArchivedMethod rows matched by Name
 * and ActiveVersion. ArchivedMethod.IsActive marks the copies that can still be listed and
 * restored.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Paging;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Entity.Robotic;
using Ghost.Model.Common;
using Ghost.Model.Flow;
using Ghost.Model.Membership;
using Ghost.Model.Robotic;
using Ghost.Repository.Common;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Ghost.Service.Robotic
{
    /// <summary>
    /// Every owner and role check reads the current user from the work context, and the changes
    /// made through the repositories are persisted by the _unitOfWork.Commit calls.
    /// </summary>
    public class MethodService : IMethodService
    {
        public MethodService(IMethodRepository methodRepository, IUserRepository userRepository, IMethodFileRepository methodFileRepository, IRobotRepository robotRepository, IReportRepository reportRepository, IUnitOfWork unitOfWork, ILogManager logManager, IWorkContext workContext, IArchivedMethodRepository archivedMethodRepository, ICryptography cryptography)
        {
            _methodRepository = methodRepository;
            _archivedMethodRepository = archivedMethodRepository;
            _methodFileRepository = methodFileRepository;
            _userRepository = userRepository;
            _robotRepository = robotRepository;
            _reportRepository = reportRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _cryptography = cryptography;
        }

        private readonly IMethodRepository _methodRepository;
        private readonly IArchivedMethodRepository _archivedMethodRepository;
        private readonly IMethodFileRepository _methodFileRepository;
        private readonly IUserRepository _userRepository;
        private readonly IRobotRepository _robotRepository;
        private readonly IReportRepository _reportRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Supplies the current user's id, name and Admin role, which every visibility and
        /// permission check in this class relies on.
        /// </summary>
        private readonly IWorkContext _workContext;
        /// <summary>
        /// Used only by GetNodeModel, to decrypt stored method content before it is parsed as XML.
        /// </summary>
        private readonly ICryptography _cryptography;

        /// <summary>
        /// Creates a method at version 1 or, when IsNewMethod is false, publishes a new version of
        /// the existing method with the same name and archives the state it replaces.
        /// </summary>
        public Result Create(MethodCreateModel model)
        {
            var result = new Result();

            try
            {
                Method methodEntity;
                if (model.IsNewMethod)
                {
                    // CheckMethodName returns true when a non-deleted method already has this
                    // name, so a new method is created only under a free name; deleted methods do
                    // not block reuse of their name.
                    if (!CheckMethodName(model.Name))
                    {
                        // A new method starts with Version and ActiveVersion both 1 and IsActive
                        // false, so GetAll leaves it out until Update turns it active.
                        methodEntity = new Method { Name = model.Name, Content = model.Content, Description = model.Description, Version = 1, ActiveVersion = 1, IsActive = false };
                        // The creator becomes the first owner, which makes the method visible to
                        // them under the non-admin filters.
                        methodEntity.Owners.Add(_userRepository.Single(p => p.Id.Equals(_workContext.CurrentUser.UserId) && p.IsDeleted.Equals(false)));

                        // Message and Success are set before saving; if Add or Commit throws, the
                        // catch block replaces both.
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("NewPublished"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                        result.Success = true;
                        _methodRepository.Add(methodEntity);
                        _unitOfWork.Commit();
                    }
                    else
                    {
                        result.Success = false;
                        result.Message = $"There is another Method in the name entered. Please enter a different Method Name.";
                    }
                }
                else
                {
                    // Looks the method up by name rather than by id, and only a non-deleted method
                    // of that name qualifies.
                    methodEntity = _methodRepository.Single(p => p.Name.Equals(model.Name) && !p.IsDeleted);
                    // Only admins or existing owners may publish a new version; anyone else gets
                    // an error and nothing is changed.
                    if (!_workContext.CurrentUser.IsInRole("Admin") && !methodEntity.Owners.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId)))
                    {
                        result.Success = false;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                        return result;
                    }

                    // Worked example: a fresh method at Version 1, ActiveVersion 1 has no archive
                    // with ActiveVersion 1, so a snapshot {Version 1, ActiveVersion 1} is added,
                    // and the method then becomes Version 2, ActiveVersion 2. If a row with the
                    // current ActiveVersion was archived earlier, for instance before a restore,
                    // that row is marked IsActive again and no duplicate is added.
                    if (!CheckOldVersion(methodEntity.Name, methodEntity.ActiveVersion))
                    {
                        // The snapshot goes into the method's OldVersions collection, which is
                        // also the collection GetNodeModel searches to authorize archived ids.
                        methodEntity.OldVersions.Add(PrepareArchivedMethod(methodEntity));
                    }
                    else
                    {
                        _archivedMethodRepository.Single(p => p.Name == methodEntity.Name && p.ActiveVersion == methodEntity.ActiveVersion).IsActive = true;
                    }

                    // This commit saves the archive change on its own. If the later commit fails,
                    // the archive stays saved while the method keeps its previous version fields.
                    _unitOfWork.Commit();

                    // The new number is always one past the highest version so far, even when an
                    // older version was active, and it becomes the active version at once.
                    methodEntity.Version += 1;
                    methodEntity.ActiveVersion = methodEntity.Version;
                    methodEntity.Description = model.Description;
                    // Name and IsActive are left unchanged; only the description and the content
                    // move to the new version.
                    methodEntity.Content = model.Content;

                    result.Message = $"Version {methodEntity.Version} published and activated!";
                    result.Success = true;
                    _methodRepository.Update(methodEntity);
                    _unitOfWork.Commit();
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Metot eklenirken bir hata alındı. " + e.Message, e, "");
            }

            return result;
        }

        /// <summary>
        /// Edits the name, activity flag, description and optionally the content of the method with
        /// model.Id. It creates no version and no archive.
        /// </summary>
        public Result Update(MethodUpdateModel model)
        {
            var result = new Result();

            try
            {
                // The duplicate-name check excludes the row being edited, so saving a method under
                // its current name passes.
                if (!CheckMethodNameForUpdate(model.Id, model.Name))
                {
                    var query = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == model.Id);

                    if (! _workContext.CurrentUser.IsInRole("Admin"))
                    {
                        // For non-admins, this filter keeps only methods the current user owns. A
                        // method owned by others therefore yields null, which leads to the
                        // authorization error below.
                        query = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                    }

                    var existingMethod = query.FirstOrDefault();

                    if(existingMethod != null)
                    {
                        // Renaming changes the key that links the method to its ArchivedMethod
                        // rows, because CheckOldVersion, GetArchivedMethods and UpdateActiveMethod
                        // match archives by Name.
                        existingMethod.Name = model.Name;
                        existingMethod.IsActive = model.IsActive;
                        existingMethod.Description = model.Description;

                        // A null Content leaves the stored content unchanged, so callers can edit
                        // metadata only; an empty string still overwrites it.
                        if(model.Content != null)
                        {
                            existingMethod.Content = model.Content;
                        }

                        _methodRepository.Update(existingMethod);
                        _unitOfWork.Commit();

                        result.Success = true;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                    }
                    else
                    {
                        result.Success = false;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                    }
                }
                else
                {
                    result.Success = false;
                    result.Message = $"There is another Method in the name entered. Please enter a different Method Name.";
                }

            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Metot güncellenirken bir hata alındı.", ex, "");
            }

            return result;
        }

        /// <summary>
        /// Returns every non-deleted method visible to the current user as list models without
        /// content, loaded into a list at once.
        /// </summary>
        public Result<IEnumerable<MethodListModel>> GetMethods(int pageNumber)
        {
            var result = new Result<IEnumerable<MethodListModel>>();

            try
            {
                var query = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));

                if (! _workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                result.Data = query.Select(method =>
                    new MethodListModel
                    {
                        Id = method.Id,
                        Name = method.Name,
                        Description = method.Description,
                        IsActive = method.IsActive,
                        ActiveVersion = method.ActiveVersion,
                        Version = method.Version
                    }).ToList();

                // An empty list still counts as success; only the message changes, to tell the
                // user nothing is available.
                if (result.Data.Count().Equals(0))
                {
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthAny"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }

                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Metotlar bulunurken bir hata alındı.", e, "");
            }

            return result;
        }

        /// <summary>
        /// Builds the same visibility query as GetMethods, narrows it by searchText, and returns
        /// one page ordered by Id.
        /// </summary>
        public Result<PageableModel<MethodListModel>> GetMethodsWithPagination(int pageNumber, int pageSize, string searchText)
        {
            var result = new Result<PageableModel<MethodListModel>>();

            try
            {
                var query = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                // Search text containing aktif, in any letter case, is replaced by true so it can
                // match the IsActive text below; for example, Aktif becomes true. After that
                // replacement the text no longer contains pasif, so a text holding both words ends
                // up as true.
                if (searchText != null && searchText.ToLower().Contains("aktif"))
                {
                    searchText = "true";
                }

                if (searchText != null && searchText.ToLower().Contains("pasif"))
                {
                    searchText = "false";
                }


                // A row matches if the search text appears in its Id, its Name or its IsActive
                // text, all compared in lower case. For example, 12 matches ids 12 and 112 and any
                // name containing 12.
                if (!string.IsNullOrEmpty(searchText))
                {
                    query = query.Where(p => p.Id.ToString().ToLower().Contains(searchText.ToLower())
                    || p.Name.ToLower().Contains(searchText.ToLower())
                    || p.IsActive.ToString().ToLower().Contains(searchText.ToLower()));
                }

                // Ordering by Id gives the paging a stable order from one page to the next.
                var q = query.Select(method => new MethodListModel
                {
                    Id = method.Id,
                    Name = method.Name,
                    Description = method.Description,
                    IsActive = method.IsActive,
                    ActiveVersion = method.ActiveVersion,
                    Version = method.Version
                }).OrderBy(p => p.Id);

                // Count runs as a separate query over the whole filtered set. An empty result
                // still returns success, with an empty page.
                if (q.Count().Equals(0))
                {
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthAny"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }

                var data = new PageableModel<MethodListModel>();
                // The caller's page number is reduced by one before it is passed, so page 1
                // reaches PagedList as 0.
                var list = new PagedList<MethodListModel>(q, pageNumber - 1, pageSize);
                data.LoadPagedList(list);
                result.Data = data;
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Metotlar bulunurken bir hata alındı.", e, "");
            }

            return result;
        }

        /// <summary>
        /// Loads one method for editing, including its content, when it is visible to the current
        /// user. A missing id, a deleted method and a method owned by others all produce the same
        /// error.
        /// </summary>
        public Result<MethodUpdateModel> Get(int id)
        {
            var result = new Result<MethodUpdateModel>();

            try
            {
                MethodUpdateModel methodUpdateModel = new MethodUpdateModel();
                var query = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id);

                if (! _workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                Method method = query.FirstOrDefault();

                if(method != null)
                {
                    methodUpdateModel.Id = method.Id;
                    methodUpdateModel.Name = method.Name;
                    methodUpdateModel.Content = method.Content;
                    methodUpdateModel.Description = method.Description;
                    methodUpdateModel.IsActive = method.IsActive;

                    result.Data = methodUpdateModel;
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthThis"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Metot bulunurken bir hata alındı.", e, "");
            }

            return result;
        }

        /// <summary>
        /// Returns all methods that have IsActive set, including their content, with no owner
        /// filter. Deleted methods drop out because Delete clears IsActive as well as setting
        /// IsDeleted.
        /// </summary>
        public Result<List<MethodListModel>> GetAll()
        {
            var result = new Result<List<MethodListModel>>();

            try
            {
                var query = _methodRepository.GetAll()
                                            .Where(p => p.IsActive)
                                            .Select(p =>
                                                new MethodListModel
                                                {
                                                    Id = p.Id,
                                                    Name = p.Name,
                                                    Content = p.Content,
                                                    Description = p.Description,
                                                    IsActive = p.IsActive,
                                                    ActiveVersion = p.ActiveVersion,
                                                    Version = p.Version
                                                });

                result.Data = query.ToList();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"), CultureHelper.GetCurrentCultureResourceValueByName("Methods"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                // This handler logs at Fatal level and, unlike the other handlers, does not set
                // Success.
                _logManager.Fatal($"Metotların tümü alınırken bir hata oluştu!", ex, string.Empty);
                result.Message = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Soft-deletes a visible method by setting IsDeleted and clearing IsActive. The row stays
        /// in storage, and its archives, owners and files are not touched.
        /// </summary>
        public Result Delete(int id)
        {
            var result = new Result();

            try
            {
                var query = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == id);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                Method method = query.FirstOrDefault();

                if(method != null)
                {
                    method.IsActive = false;
                    method.IsDeleted = true;
                    _methodRepository.Update(method);
                    _unitOfWork.Commit();

                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                    result.Success = true;
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthDelete"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Metot silme işlemi sırasında hata meydana geldi!", e, "");
            }
            return result;
        }

        /// <summary>
        /// Copies the method's current state, including the audit fields, into a new
        /// ArchivedMethod. IsActive is forced to true so the snapshot shows in GetArchivedMethods
        /// and can be chosen by UpdateActiveMethod.
        /// </summary>
        private ArchivedMethod PrepareArchivedMethod(Method method)
        {
            var archivedMethod = new ArchivedMethod
            {
                Name = method.Name,
                Content = method.Content,
                Description = method.Description,
                ActiveVersion = method.ActiveVersion,
                Version = method.Version,
                InsertedUserId = method.InsertedUserId,
                InsertedDate = method.InsertedDate,
                InsertedUser = method.InsertedUser,
                UpdatedUserId = method.UpdatedUserId,
                UpdatedUser = method.UpdatedUser,
                UpdatedDate = method.UpdatedDate,
                IsActive = true,
                IsDeleted = method.IsDeleted
            };
            return archivedMethod;
        }

        /// <summary>
        /// Lists the restorable archived versions of one method. It first checks that the method is
        /// visible to the current user, then returns the archives with the same Name that are not
        /// deleted and have IsActive set.
        /// </summary>
        public Result<IEnumerable<MethodListModel>> GetArchivedMethods(int pageNumber, int methodId)
        {
            string methodName = _methodRepository.Single(p => p.Id.Equals(methodId)).Name;

            var result = new Result<IEnumerable<MethodListModel>>();

            try
            {
                var methodQuery = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Id == methodId);

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    methodQuery = methodQuery.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                if(methodQuery.FirstOrDefault() != null)
                {
                    // Archives are linked to the method by name, not by method id. After a
                    // restore, the restored archive has IsActive false, so it is left out of this
                    // list.
                    result.Data = _archivedMethodRepository.GetAll()
                                                        .Where(p => p.IsDeleted.Equals(false) && p.IsActive && p.Name == methodName)
                                                        .Select(method => new MethodListModel
                                                        {
                                                            Id = method.Id,
                                                            Name = method.Name,
                                                            Content = method.Content,
                                                            Description = method.Description,
                                                            IsActive = method.IsActive,
                                                            ActiveVersion = method.ActiveVersion,
                                                            Version = method.Version,
                                                            InsertedDate = method.InsertedDate
                                                        })
                                                        .ToList();
                    // Unlike GetMethods, this method reports an empty archive list as a failure.
                    if (result.Data.Count() == 0)
                    {
                        result.Success = false;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetNotFount"), CultureHelper.GetCurrentCultureResourceValueByName("ArchivedMethod"));
                    }
                    else
                    {
                        result.Success = true;
                        result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"), CultureHelper.GetCurrentCultureResourceValueByName("ArchivedMethods"));
                    }
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthThis"), CultureHelper.GetCurrentCultureResourceValueByName("ArchivedMethods"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Arşivlenmiş Metotlar bulunurken bir hata alındı.", ex, "");
            }

            return result;
        }

        /// <summary>
        /// Makes an archived version the active one. The current state is archived, or its earlier
        /// archive is reactivated; the method then takes the archive's content and uses the
        /// archive's Version as its ActiveVersion, and the chosen archive is hidden from the list.
        /// </summary>
        public Result UpdateActiveMethod(int selectedMethodId)
        {
            var result = new Result();
            try
            {
                // Only archives still marked IsActive can be selected, so the version that is
                // already active cannot be chosen again.
                var oldMethod = _archivedMethodRepository.Single(p => p.Id == selectedMethodId && p.IsActive == true);
                var method = _methodRepository.Single(p => p.Name == oldMethod.Name && !p.IsDeleted);
                if (!_workContext.CurrentUser.IsInRole("Admin") && !method.Owners.Any(q => q.Id.Equals(_workContext.CurrentUser.UserId)))
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthUpdate"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                    return result;
                }

                // Example: a method at Version 3, ActiveVersion 3 has archives for versions 1 and
                // 2. Restoring version 1 archives the current state with ActiveVersion 3, sets
                // ActiveVersion to 1 and the content to version 1's, and marks archive 1 inactive.
                // Restoring version 2 after that finds the archive with ActiveVersion 1 and
                // reactivates it instead of adding another.
                if (!CheckOldVersion(method.Name, method.ActiveVersion))
                {
                    method.OldVersions.Add(PrepareArchivedMethod(method));
                }
                else
                {
                    _archivedMethodRepository.Single(p => p.Name == method.Name && p.ActiveVersion == method.ActiveVersion).IsActive = true;
                }

                // The archive step is saved first; the method and the chosen archive are updated
                // and saved in a second commit.
                _unitOfWork.Commit();

                // Version itself is not changed, so the next publish through Create still numbers
                // past the highest version, which is 4 in the example above.
                method.Content = oldMethod.Content;
                method.ActiveVersion = oldMethod.Version;
                _methodRepository.Update(method);
                oldMethod.IsActive = false;
                _archivedMethodRepository.Update(oldMethod);
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Metot güncellenirken bir hata alındı.", e, "");
            }

            return result;
        }

        /// <summary>
        /// Decrypts the content of a method or an archive and parses its XML into one NodeModel per
        /// Page/Nodes/Node element. Each model holds the node's position and its next, true, false
        /// and error port targets.
        /// </summary>
        public Result<List<NodeModel>> GetNodeModel(int id, bool isArchived)
        {
            var result = new Result<List<NodeModel>>();
            string content = "";

            try
            {
                // With isArchived false, id is a Method id. With isArchived true, id is an
                // ArchivedMethod id, and the visibility check runs against the method whose
                // OldVersions contain that archive.
                var query = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && ((!isArchived && p.Id == id) || (isArchived && p.OldVersions.Any(o => o.Id == id))));

                if (!_workContext.CurrentUser.IsInRole("Admin"))
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                var entity = query.FirstOrDefault();

                if(entity != null)
                {
                    result.Data = new List<NodeModel>();
                    if (isArchived)
                    {
                        // The archive content is read again by id from the archive repository; the
                        // query above only shows that the caller may see it.
                        content = _cryptography.Decrypt(_archivedMethodRepository.Single(p => p.Id.Equals(id) && p.IsDeleted == false).Content);
                    }
                    else
                    {
                        content = _cryptography.Decrypt(_methodRepository.Single(p => p.Id.Equals(id) && p.IsDeleted == false).Content);
                    }
                    XmlDocument doc = new XmlDocument();
                    // Setting XmlResolver to null stops LoadXml from fetching external DTDs or
                    // entities that the content refers to.
                    doc.XmlResolver = null;
                    doc.LoadXml(content);
                    // The path is relative to the document node, so the root element must be Page.
                    // Any other root yields no nodes and an empty list that still counts as
                    // success.
                    XmlNodeList nodes = doc.SelectNodes("Page/Nodes/Node");

                    foreach (XmlNode node in nodes)
                    {
                        // Only the first Bounds child is used. A node without one leaves boundNode
                        // null, so the attribute reads below throw.
                        XmlNode boundNode = node.SelectNodes("Bounds")[0];
                        XmlNodeList portNodes = node.SelectNodes("Ports/Port");

                        // Id must be GUID text and X and Y integer text; the node type comes from
                        // the xsi:type attribute, converted with ToEnum.
                        NodeModel nodeModel = new NodeModel
                        {
                            Id = new Guid(node.Attributes["Id"].Value),
                            Name = node.Attributes["Name"].Value,
                            NodeType = node.Attributes["xsi:type"].Value.ToEnum<NodeType>(),
                            LocationX = Int32.Parse(boundNode.Attributes["X"].Value),
                            LocationY = Int32.Parse(boundNode.Attributes["Y"].Value)
                        };

                        // Each port's xsi:type decides which target field receives the GUID in its
                        // inner text. Other port types are skipped, and a repeated type overwrites
                        // the earlier value.
                        foreach (XmlNode port in portNodes)
                        {
                            if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.NextPort)
                            {
                                nodeModel.NextNodeId = new Guid(port.InnerText);
                            }
                            else if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.TruePort)
                            {
                                nodeModel.TruePortId = new Guid(port.InnerText);
                            }
                            else if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.FalsePort)
                            {
                                nodeModel.FalsePortId = new Guid(port.InnerText);
                            }
                            else if (port.Attributes["xsi:type"].Value.ToEnum<PortType>() == PortType.ErrorPort)
                            {
                                nodeModel.ErrorPortId = new Guid(port.InnerText);
                            }
                        }

                        result.Data.Add(nodeModel);
                    }


                    result.Success = true;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("ErrorAuthThis"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }
            }
            catch (Exception ex)
            {
                // Any parse or lookup failure produces one fixed resource message. Success is not
                // set here, and Data keeps any nodes added before the failure.
                result.Message = CultureHelper.GetCurrentCultureResourceValueByName("MethodContentErrorMessage");
                _logManager.Error("Metot içeriği çekilirken bir hata oluştu!", ex, "");
            }
            return result;
        }

        /// <summary>
        /// Returns true when any ArchivedMethod with this name already records this ActiveVersion,
        /// whatever its IsActive or IsDeleted flags. Create and UpdateActiveMethod use it to reuse
        /// that archive instead of adding another.
        /// </summary>
        private bool CheckOldVersion(string name, int activeVersion)
        {
            var query = _archivedMethodRepository.GetAll()
                                                .Where(p => p.Name == name && p.ActiveVersion == activeVersion);

            if (query.Count().Equals(0))
            {
                return false;
            }

            return true;
        }

        private bool CheckMethodName(string name)
        {
            var query = _methodRepository.GetAll()
                                        .Where(p => p.Name == name && p.IsDeleted == false);

            if (query.Count().Equals(0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Works like CheckMethodName but ignores the row with the given id.
        /// </summary>
        private bool CheckMethodNameForUpdate(int id, string name)
        {
            var query = _methodRepository.GetAll()
                                        .Where(p => p.Name == name && p.Id != id && p.IsDeleted == false);

            if (query.Count().Equals(0))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits users into the method's current owners and everyone else, for choosing owners.
        /// Owners are limited to active, non-deleted users, while the other list holds every other
        /// non-deleted user, so an inactive owner appears among the non-owners.
        /// </summary>
        public Result<MethodOwnerModel> GetOwnerList(int id)
        {
            var result = new Result<MethodOwnerModel>();

            try
            {
                var owners = _methodRepository.Single(x => x.Id == id && !x.IsDeleted)
                    .Owners.Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true))
                    .Select(p => new UserListModel
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName
                    }).ToList();

                var users = _userRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new UserListModel
                    {
                        Id = p.Id,
                        EmailAddress = p.EmailAddress,
                        UserName = p.UserName,
                        FirstName = p.FirstName,
                        LastName = p.LastName
                    }).ToList();

                // Every owner here passed the IsDeleted filter, so each one also appears in users
                // and can be removed from it by id.
                foreach (var owner in owners)
                {
                    users.Remove(users.Single(p => p.Id == owner.Id));
                }

                var model = new MethodOwnerModel
                {
                    Users = users,
                    Owners = owners
                };
                result.Data = model;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Metot kullanıcı ilişkisi getirilirken bir hata alındı.", ex, "");
            }
            return result;
        }

        /// <summary>
        /// Replaces the owner set with the users in selectedIds. An empty array leaves the method
        /// without owners, so afterwards only admins can see it.
        /// </summary>
        public Result UpdateOwners(int id, int[] selectedIds)
        {
            var result = new Result();

            try
            {
                var method = _methodRepository.Single(p => p.Id == id && p.IsDeleted == false);
                method.Owners.Clear();
                // The cleared owner set is saved before the new owners are added, so if a later
                // step throws, the method is left with no owners.
                _unitOfWork.Commit();

                foreach (var ownerId in selectedIds)
                {
                    // This user lookup has no IsDeleted filter, so a deleted user can be assigned
                    // as an owner.
                    method.Owners.Add(_userRepository.Single(p => p.Id == ownerId));
                }
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("MethodUserAuth"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Metot kullanıcı yetkisi güncellenirken bir hata alındı.", ex, "");
            }
            return result;
        }

        /// <summary>
        /// Lists the non-deleted file records attached to a non-deleted method.
        /// </summary>
        public Result<List<MethodFileListModel>> GetMethodFiles(int id)
        {
            var result = new Result<List<MethodFileListModel>>();

            try
            {
                var data = _methodRepository.Single(x => x.Id == id && !x.IsDeleted)
                    .Files.Where(p => p.IsDeleted.Equals(false))
                    .Select(p => new MethodFileListModel
                    {
                        FileId = p.FileId,
                        FileName = p.FileName,
                        FilePath = p.FilePath
                    })
                    .ToList();

                result.Data = data;
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Metot dosya listesi getirilirken bir hata alındı.", ex, "");
            }

            return result;
        }

        /// <summary>
        /// Records file metadata against a method; the files themselves are not written here, and
        /// an empty list commits no change.
        /// </summary>
        public Result CreateMethodFile(int methodId, List<MethodFileListModel> fileDetails)
        {
            var result = new Result();

            try
            {
                var method = _methodRepository.Single(p => p.Id == methodId && p.IsDeleted.Equals(false));

                foreach (MethodFileListModel file in fileDetails)
                {
                    method.Files.Add(new MethodFile { FileId = file.FileId, FileName = file.FileName, FilePath = file.FilePath });
                }

                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("MethodFiles"));
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Robot eklenirken bir hata alındı.", ex, "");
            }

            return result;
        }

        /// <summary>
        /// Looks up one non-deleted file record by its FileId GUID.
        /// </summary>
        public Result<MethodFileListModel> GetFileDetails(Guid fileId)
        {
            var result = new Result<MethodFileListModel>();

            try
            {
                var methodFile = _methodFileRepository.Single(p => p.FileId == fileId && p.IsDeleted.Equals(false));
                result.Data = new MethodFileListModel { FileId = methodFile.FileId, FileName = methodFile.FileName, FilePath = methodFile.FilePath };
                result.Success = true;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Dosya detaylarını getirme sırasında hata meydana geldi!", ex, "");
            }

            return result;
        }

        /// <summary>
        /// Deletes the file from disk first and then soft-deletes its record. File.Delete does not
        /// throw when the file is absent, but a missing directory or an invalid path throws before
        /// the record is touched, so the record stays.
        /// </summary>
        public Result DeleteMethodFile(Guid fileId)
        {
            var result = new Result();

            try
            {
                var methodFile = _methodFileRepository.Single(p => p.FileId == fileId && p.IsDeleted.Equals(false));
                File.Delete(methodFile.FilePath);
                methodFile.IsActive = false;
                methodFile.IsDeleted = true;
                _methodFileRepository.Update(methodFile);
                _unitOfWork.Commit();

                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("File"));
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Dosya silme işlemi sırasında hata meydana geldi!", e, "");
            }

            return result;
        }

        /// <summary>
        /// Returns the stored content of the visible method with this name, without the decryption
        /// that GetNodeModel applies.
        /// </summary>
        public Result<string> GetMethodByName(string name)
        {
            var result = new Result<string>();

            try
            {
                var query = _methodRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.Name == name);
                // Besides admins, a current user whose Name equals rbt also skips the owner filter
                // and can read any method by name.
                if (!_workContext.CurrentUser.IsInRole("Admin") && !_workContext.CurrentUser.Name.Equals("rbt"))
                {
                    query = query.Where(p => p.Owners.Count(q => q.Id.Equals(_workContext.CurrentUser.UserId)) > 0);
                }

                var method = query.FirstOrDefault();

                if (method != null)
                {
                    result.Data = method.Content;
                    result.Success = true;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }
                else
                {
                    result.Success = false;
                    result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetNotFound"), CultureHelper.GetCurrentCultureResourceValueByName("Method"));
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Message = ex.Message;
                _logManager.Error("Metot bulunurken bir hata alındı.", ex, "");
            }
            return result;
        }
    }
}
