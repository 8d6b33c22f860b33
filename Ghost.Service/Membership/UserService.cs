/*
 * Manages user accounts on top of repositories that share one unit of work: listing (in full, or
 * paged and searched), loading, creating, updating and soft-deleting users, plus login and
 * password checks. Writes change tracked entities and then call _unitOfWork.Commit(). Apart from
 * CheckUser, CheckUserByEmail and IsUserExist, each public method catches exceptions, logs them
 * and returns the exception message in a Result instead of throwing. Create can send an invitation
 * mail and leave the password empty. PasswordUpdate later sets the password only for users whose
 * Password is still null, and CheckUser rejects a local-login user until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ghost.Entity.Membership;
using Ghost.Model.Membership;
using Ghost.Repository.Membership;
using Ghost.Core;
using Ghost.Core.Logging;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Types;
using Ghost.Core.Paging;
using Ghost.Core.Security;
using Ghost.Entity.Common;
using Ghost.Entity.Messaging;
using Ghost.Model.Common;
using Ghost.Repository.Common;
using Ghost.Repository.Robotic;
using Ghost.Entity.Robotic;
using Ghost.Core.Communication;
using Ghost.Core.Enums;
using Ghost.Service.Infrastructure;

namespace Ghost.Service.Membership
{
    /// <summary>
    /// Exposes user operations as Result-returning methods; callers read Success, Message and Data
    /// rather than catching exceptions, except for the methods that have no try/catch.
    /// </summary>
    public class UserService : IUserService
    {
        #region Fields

        private readonly IUserRepository _userRepository;
        private readonly INotificationCategoryRepository _notificationCategoryRepository;
        private readonly IRoleRepository _roleRepository;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Shared by all repositories here; each write method ends with Commit, which is what
        /// persists changes made to loaded entities and their collections.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICryptography _cryptography;
        private readonly ITagRepository _tagRepository;
        private readonly IScenarioRepository _scenarioRepository;
        private readonly IRobotRepository _robotRepository;
        private readonly IEmailSender _emailSender;

        private readonly IRedisStore _redisStore;
        /// <summary>
        /// Read by CheckUser to get the "LdapAddress" setting used for directory logins.
        /// </summary>
        private readonly IConfigurationService _configurationService;
        /// <summary>
        /// Supplies the tenant name put into the invitation link in Create.
        /// </summary>
        private readonly ITenantManager _tenantManager;

        #endregion

        #region Constructors

        public UserService
        (
            IUserRepository userRepository,
            IRoleRepository roleRepository,
            ILogManager logManager,
            IUnitOfWork unitOfWork,
            ICryptography cryptography,

            IConfigurationService configurationService,
            INotificationCategoryRepository notificationCategoryRepository,
            ITagRepository tagRepository,
            IScenarioRepository scenarioRepository,
            IRobotRepository robotRepository,
            IEmailSender emailSender,
            IRedisStore redisStore,
            ITenantManager tenantManager
        )
        {
            _userRepository = userRepository;
            _roleRepository = roleRepository;
            _notificationCategoryRepository = notificationCategoryRepository;
            _logManager = logManager;
            _unitOfWork = unitOfWork;
            _cryptography = cryptography;
            _tagRepository = tagRepository;
            _scenarioRepository = scenarioRepository;
            _robotRepository = robotRepository;
            _emailSender = emailSender;

            _redisStore = redisStore;
            _configurationService = configurationService;
            _tenantManager = tenantManager;
        }

        #endregion

        #region Methods

        #region User
        public Result<List<UserListModel>> GetAll()
        {
            Result<List<UserListModel>> result = new Result<List<UserListModel>>();
            try
            {
                // Soft-deleted users are filtered out; inactive users are still listed. The query
                // is deferred, so any database error surfaces at ToList inside the try.
                var resultdata = _userRepository.GetAll()
                    .Where(p => p.IsDeleted == false)
                    .Select(p => new UserListModel()
                    {
                        Id = p.Id,
                        FirstName = p.FirstName,
                        LastName = p.LastName,
                        UserName = p.UserName,
                        EmailAddress = p.EmailAddress,
                        Password = p.Password,
                        IsLdapLogin = p.IsLdapLogin,
                        IntegrationUserName = p.IntegrationUserName,
                        IsActive = p.IsActive,
                        LastLoginBrowserInfo = p.LastLoginBrowserInfo,
                        LastLoginDate = p.LastLoginDate,
                        LastLoginIpInfo = p.LastLoginIpInfo,

                        Roles = string.Join(", ", p.Roles.Select(x => x.Name))
                    }
                );
                // Materializing here runs the query inside the try, so a failure is logged and
                // returned as a failed Result.
                result.Data = resultdata.ToList();
                result.Message = "Kullanıcıların tümü başarıyla alındı.";
                result.Success = true;
            }
            catch (Exception exception)
            {
                _logManager.Fatal("Kullanıcıların tümü alınırken bir hata oluştu!", exception);
                result.Message = exception.Message;
            }

            return result;
        }
        /// <summary>
        /// pageNumber is one-based and searchText is optional; an empty or null search returns
        /// every non-deleted user, ordered by Id.
        /// </summary>
        public Result<PageableModel<UserListModel>> GetAllWithPagination(int pageNumber, int pageSize, string searchText)
        {
            var dataModel = new Result<PageableModel<UserListModel>>();
            try
            {
                var queryable = _userRepository.GetQueryable()
                    .Where(p => p.IsDeleted.Equals(false));
                // Maps the status words to the text produced by bool.ToString(), so "Aktif"
                // becomes "true" and matches active users through the IsActive comparison below.
                // The "pasif" check runs second, so text containing both words ends up as "false".
                if (!string.IsNullOrEmpty(searchText) && searchText.ToLower().Contains("aktif")) searchText = "true";
                if (!string.IsNullOrEmpty(searchText) && searchText.ToLower().Contains("pasif")) searchText = "false";

                if (!string.IsNullOrEmpty(searchText))
                {
                    // A case-insensitive substring match on any of first name, last name, email,
                    // user name, any role name or the active flag. A rewritten "true" can also
                    // match a name that contains "true".
                    queryable = queryable
                        .Where(p => p.FirstName.ToLower().Contains(searchText.ToLower())
                                    || p.LastName.ToLower().Contains(searchText.ToLower())
                                    || p.EmailAddress.ToLower().Contains(searchText.ToLower())
                                    || p.UserName.ToLower().Contains(searchText.ToLower())
                                    || p.Roles.Any(q => q.Name.ToLower().Contains(searchText.ToLower()))
                                    || p.IsActive.ToString().ToLower().Contains(searchText.ToLower()));
                }

                var userModels = queryable
                    .Select(p => new UserListModel()
                    {
                        Id = p.Id,
                        FirstName = p.FirstName,
                        LastName = p.LastName,
                        UserName = p.UserName,
                        EmailAddress = p.EmailAddress,
                        Password = p.Password,
                        IsLdapLogin = p.IsLdapLogin,
                        IntegrationUserName = p.IntegrationUserName,
                        IsActive = p.IsActive,
                        LastLoginBrowserInfo = p.LastLoginBrowserInfo,
                        LastLoginDate = p.LastLoginDate,
                        LastLoginIpInfo = p.LastLoginIpInfo,

                        RoleNameList = p.Roles.Select(q => q.Name).ToList()
                    })
                    .OrderBy(p => p.Id);

                var response = new PageableModel<UserListModel>();
                // Converts the one-based pageNumber to the zero-based index PagedList takes, e.g.
                // pageNumber 1 with pageSize 20 asks for index 0, the first 20 rows.
                var usersPaginated = new PagedList<UserListModel>(userModels, pageNumber - 1, pageSize);
                response.LoadPagedList(usersPaginated);

                dataModel.Data = response;
                dataModel.Success = true;
                dataModel.Message = "Kullanıcıların tümü başarıyla alındı.";
            }
            catch (Exception exception)
            {
                _logManager.Fatal("Kullanıcıların tümü alınırken bir hata oluştu!", exception);
                dataModel.Message = exception.Message;
            }

            return dataModel;
        }

        /// <summary>
        /// Loads by Id without checking IsDeleted or IsActive, so soft-deleted users can still be
        /// opened; Single fails inside the try when no user has that Id.
        /// </summary>
        public Result<UserUpdateModel> Get(int userId)
        {
            var dataModel = new Result<UserUpdateModel>();
            try
            {
                UserUpdateModel response = new UserUpdateModel();

                var user = _userRepository.Single(p => p.Id.Equals(userId));

                response.Id = user.Id;
                response.FirstName = user.FirstName;
                response.LastName = user.LastName;
                response.UserName = user.UserName;
                response.EmailAddress = user.EmailAddress;
                response.IsLdapLogin = user.IsLdapLogin;
                response.IntegrationUserName = user.IntegrationUserName;
                response.IsActive = user.IsActive;
                response.LastLoginBrowserInfo = user.LastLoginBrowserInfo;
                response.LastLoginDate = user.LastLoginDate;
                response.LastLoginIpInfo = user.LastLoginIpInfo;
                // An empty collection yields a one-element array holding 0 rather than an empty
                // array; the same applies to tags, scenarios and robots below.
                response.SelectedRoleIds = user.Roles.Count > 0 ? user.Roles.Select(x => x.Id).ToArray() : new int[1];
                response.SelectedTagIds = user.Tags.Count > 0 ? user.Tags.Select(x => x.Id).ToArray() : new int[1];
                response.SelectedScenarioIds = user.Scenarios.Count > 0 ? user.Scenarios.Select(x => x.Id).ToArray() : new int[1];
                response.SelectedRobotIds = user.Robots.Count > 0 ? user.Robots.Select(x => x.Id).ToArray() : new int[1];

                response.GenerateThresholdAlarm = user.GenerateThresholdAlarm;
                response.SendAlarmMail = user.SendAlarmMail;
                // A null threshold is shown as 100, matching the default Update stores; GetByName
                // uses 0 instead.
                response.StudioRunThreshold = user.StudioRunThreshold ?? 100;

                dataModel.Data = response;
                dataModel.Message = "Kullanıcı başarıyla alındı.";
                dataModel.Success = true;
            }
            catch (Exception exception)
            {
                dataModel.Message = exception.Message;
                _logManager.Fatal("Kullanıcı alınamadı!!!", exception);
            }
            return dataModel;
        }

        /// <summary>
        /// Overwrites scalar fields and replaces, rather than merges, the role, tag, scenario and
        /// robot collections with the ids in the model.
        /// </summary>
        public Result Update(UserUpdateModel model)
        {
            var result = new Result();
            try
            {
                var user = _userRepository.Single(p => p.Id.Equals(model.Id));

                user.FirstName = model.FirstName;
                user.LastName = model.LastName;
                user.UserName = model.UserName;
                user.EmailAddress = model.EmailAddress;

                // A null threshold is stored as 100, so after any update through here the field is
                // never null.
                user.StudioRunThreshold = model.StudioRunThreshold ?? 100;
                user.GenerateThresholdAlarm = model.GenerateThresholdAlarm;
                user.SendAlarmMail = model.SendAlarmMail;

                user.IsActive = model.IsActive;
                user.IsLdapLogin = model.IsLdapLogin;

                // The password is only re-hashed for local logins and only when a new one is
                // given; an empty or null Password keeps the existing hash. Switching a user to
                // LDAP leaves the stored hash in place.
                if (!model.IsLdapLogin)
                {
                    if (!string.IsNullOrEmpty(model.Password))
                    {
                        user.Password = BCrypt.Net.BCrypt.HashPassword(model.Password);
                    }
                }

                // Clearing first makes the selected ids the complete new set. SelectedRoleIds is
                // dereferenced without a null check and must be non-null, unlike the other three
                // arrays, where null means the collection is left empty.
                user.Roles.Clear();
                if (model.SelectedRoleIds.Length > 0)
                {
                    foreach (var roleId in model.SelectedRoleIds)
                    {
                        // Each id is resolved through the role repository; if the lookup fails,
                        // the exception is caught below and nothing is committed.
                        user.Roles.Add(_roleRepository.First(x => x.Id.Equals(roleId)));
                    }
                }

                user.Tags.Clear();
                if (model.SelectedTagIds != null && model.SelectedTagIds.Length > 0)
                {
                    foreach (var tagId in model.SelectedTagIds)
                    {
                        user.Tags.Add(_tagRepository.First(x => x.Id.Equals(tagId)));
                    }
                }

                user.Scenarios.Clear();
                if (model.SelectedScenarioIds != null && model.SelectedScenarioIds.Length > 0)
                {
                    foreach (var scenarioId in model.SelectedScenarioIds)
                    {
                        user.Scenarios.Add(_scenarioRepository.First(x => x.Id.Equals(scenarioId)));
                    }
                }

                user.Robots.Clear();
                if (model.SelectedRobotIds != null && model.SelectedRobotIds.Length > 0)
                {
                    foreach (var robotId in model.SelectedRobotIds)
                    {
                        user.Robots.Add(_robotRepository.First(x => x.Id.Equals(robotId)));
                    }
                }

                _userRepository.Update(user);
                // All collection and field changes are persisted in this single commit, so a
                // failure before it leaves the stored user unchanged.
                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("UserInformation"));
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Message = exception.Message;
                _logManager.Error("Kullanıcı bilgileri güncellenemedi!", exception);
            }
            return result;
        }
        /// <summary>
        /// Soft delete: the row stays and is flagged inactive and deleted, which removes it from
        /// the lists and from GetByName, CheckUser, CheckUserByEmail and PasswordUpdate, but not
        /// from Get or IsUserExist.
        /// </summary>
        public Result Delete(int userId)
        {
            var result = new Result();
            try
            {
                var user = _userRepository.Single(p => p.Id.Equals(userId));

                user.IsActive = false;
                user.IsDeleted = true;

                _userRepository.Update(user);
                _unitOfWork.Commit();
                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("UserInformation"));
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Message = exception.Message;
                _logManager.Error("Kullanıcı silinemedi!", exception);
            }
            return result;
        }
        /// <summary>
        /// Creates the user, optionally mails an invitation, saves, then attaches the selected
        /// roles and every active notification category.
        /// </summary>
        public Result Create(UserCreateModel model)
        {
            var result = new Result();
            try
            {
                var user = new User
                {
                    FirstName = model.FirstName,
                    LastName = model.LastName,
                    UserName = model.UserName,
                    EmailAddress = model.EmailAddress,
                    IsActive = model.IsActive,
                    IsLdapLogin = model.IsLdapLogin,

                    StudioRunThreshold = model.StudioRunThreshold,
                    SendAlarmMail = model.SendAlarmMail,
                    GenerateThresholdAlarm = model.GenerateThresholdAlarm

                };

                // With an invitation no password is stored, even if one was supplied. The user
                // stays password-less until PasswordUpdate, which only matches users whose
                // Password is null.
                if (model.SendInvitation)
                {
                    var userName = model.UserName.Contains("@") ? model.EmailAddress.Split('@')[0] : model.UserName;

                    var tenantName = _tenantManager.GetTenantName();
                    var mailBody = "<br />" + CultureHelper.GetCurrentCultureResourceValueByName("OrganizationNewPassword");

                    // The link is built from the caller's scheme and authority, the
                    // Security/NewPassword path and the tenant name as a query value, so it leads
                    // back to the same host and tenant.
                    mailBody += "<br /><br /><a href = '" + string.Format("{0}://{1}/Security/NewPassword?tenantName={2}", model.Schema, model.UrlAuthority, tenantName) + "'>" + CultureHelper.GetCurrentCultureResourceValueByName("LinkText") + "</a>";
                    mailBody += "<br /><br /> " + CultureHelper.GetCurrentCultureResourceValueByName("YourUserName") + " " + userName;
                    mailBody += "<br /><br />" + CultureHelper.GetCurrentCultureResourceValueByName("ThanksParticipation") + ".";

                    // Sender account, SMTP host and port come from Assets. The mail goes out
                    // before the user is saved, so if Send throws, the catch runs and no user is
                    // added.
                    _emailSender.Send(
                            Assets.MailFrom,
                            Assets.MailPassword,
                            "Northwind RPA - " + CultureHelper.GetCurrentCultureResourceValueByName("UserInvitation"),
                            Assets.SmtpAdress,
                            Assets.SmtpPort,
                            true,
                            model.EmailAddress,
                            "",
                            CultureHelper.GetCurrentCultureResourceValueByName("UserInvitation") ?? "",
                            mailBody,
                            Priority.None
                        );
                }

                else
                {
                    // Without an invitation a password is hashed only for local logins; an LDAP
                    // user, or a local user with an empty password, is saved with Password null.
                    if (!model.IsLdapLogin)
                    {
                        if (!string.IsNullOrEmpty(model.Password))
                        {
                            user.Password = BCrypt.Net.BCrypt.HashPassword(model.Password);
                        }
                    }
                }

                // Committing before roles are attached matters because AddRoleToUser and
                // AddNotificationCategoryToUser load the user by user.Id and commit on their own.
                _userRepository.Add(user);
                _unitOfWork.Commit();

                // SelectedRoleIds must be non-null. Each AddRoleToUser returns its own Result,
                // which is not checked, so one failed role neither stops the loop nor changes the
                // returned Result.
                if (model.SelectedRoleIds.Length > 0)
                {
                    foreach (var roleId in model.SelectedRoleIds)
                    {
                        AddRoleToUser(roleId, user.Id);
                    }
                }

                // Every active, non-deleted notification category is subscribed for the new user;
                // ToList runs the query before the loop, which commits once per category.
                var notificationCategories = _notificationCategoryRepository.GetQueryable().Where(p => p.IsActive && !p.IsDeleted).ToList();
                if (notificationCategories.Any())
                {
                    foreach (var notificationCategory in notificationCategories)
                    {
                        AddNotificationCategoryToUser(notificationCategory.Id, user.Id);
                    }
                }

                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("User"));
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Rol eklenirken bir hata alındı.", exception);
            }
            return result;
        }

        #endregion

        #region Role İşlemleri

        /// <summary>
        /// Adds one role to a user's Roles and commits immediately. Called from Create for each
        /// selected role; a failing lookup or commit is logged and returned as Success false.
        /// </summary>
        public Result AddRoleToUser(int roleId, int userId)
        {
            var dataModel = new Result();
            try
            {
                var role = _roleRepository.First(x => x.Id == roleId);
                var user = _userRepository.First(x => x.Id == userId);
                user.Roles.Add(role);

                _unitOfWork.Commit();
                dataModel.Success = true;
            }
            catch (Exception exception)
            {
                dataModel.Success = false;
                dataModel.Message = exception.Message;
                _logManager.Error("Kullanıcıya Rol ekleme işlemi sırasında bir hata alındı.", exception);
            }

            return dataModel;
        }
        #endregion

        /// <summary>
        /// Looks a user up by exact user name, only among active, non-deleted users. Only role ids
        /// are filled, not tags, scenarios or robots, and a null threshold becomes 0.
        /// </summary>
        public Result<UserUpdateModel> GetByName(string userName)
        {
            var dataModel = new Result<UserUpdateModel>();
            try
            {
                UserUpdateModel response = new UserUpdateModel();

                var user = _userRepository.First(p => p.UserName == userName && !p.IsDeleted && p.IsActive);

                response.Id = user.Id;
                response.FirstName = user.FirstName;
                response.LastName = user.LastName;
                response.UserName = user.UserName;
                response.EmailAddress = user.EmailAddress;
                response.IsLdapLogin = user.IsLdapLogin;
                response.IntegrationUserName = user.IntegrationUserName;
                response.IsActive = user.IsActive;
                response.LastLoginBrowserInfo = user.LastLoginBrowserInfo;
                response.LastLoginDate = user.LastLoginDate;
                response.LastLoginIpInfo = user.LastLoginIpInfo;
                response.GenerateThresholdAlarm = user.GenerateThresholdAlarm;
                response.StudioRunThreshold = user.StudioRunThreshold ?? 0;
                response.SendAlarmMail = user.SendAlarmMail;

                // No roles gives a one-element array holding 0, as in Get.
                response.SelectedRoleIds = user.Roles.Count > 0 ? user.Roles.Select(x => x.Id).ToArray() : new int[1];

                dataModel.Data = response;
                dataModel.Message = "Kullanıcı başarıyla alındı.";
                dataModel.Success = true;
            }
            catch (Exception exception)
            {
                dataModel.Message = exception.Message;
                _logManager.Fatal("Kullanıcı alınamadı!!!", exception);
            }
            return dataModel;
        }

        /// <summary>
        /// Authenticates a login without a try/catch, so repository, configuration or LDAP
        /// exceptions reach the caller. Only active, non-deleted users qualify.
        /// </summary>
        public Result CheckUser(string userName, string password)
        {
            var result = new Result();
            var user = _userRepository.First(p => p.UserName == userName && !p.IsDeleted && p.IsActive);

            if (user == null)
            {
                result.Message = "Kullanıcı sistemde bulunamadı!";
                result.Success = false;
                return result;
            }

            bool isSucceed = false;
            // LDAP users are checked against the directory at the configured "LdapAddress"; the
            // stored Password is not consulted for them.
            if (user.IsLdapLogin)
            {
                var connectionString = _configurationService.Get("LdapAddress").Data.Value;
                isSucceed = LdapHelper.IsAuthenticated(connectionString, userName, password);
            }
            else
            {
                // Local users need a stored hash; an invited user who has not yet set a password
                // has Password null and is rejected without calling Verify.
                isSucceed = user.Password != null && BCrypt.Net.BCrypt.Verify(password, user.Password);

            }

            // The same message is used for a wrong local password and a failed LDAP check.
            if (!isSucceed)
            {
                result.Message = "Şifre hatalı!";
                result.Success = false;
                return result;
            }

            result.Success = true;
            return result;
        }

        /// <summary>
        /// Maps an email address to the user name of an active, non-deleted user, returned in Data;
        /// no match gives Success false with a not-found message.
        /// </summary>
        public Result<string> CheckUserByEmail(string emailAddress)
        {
            var result = new Result<string>();
            var user = _userRepository.First(p => p.EmailAddress == emailAddress && !p.IsDeleted && p.IsActive);

            if (user == null)
            {
                result.Message = "Kullanıcı sistemde bulunamadı!";
                result.Success = false;
                return result;
            }

            result.Success = true;
            result.Data = user.UserName;
            return result;
        }

        #region NotificationCategory İşlemleri

        /// <summary>
        /// Subscribes a user to one notification category and commits immediately; Create calls it
        /// for each active category.
        /// </summary>
        public Result AddNotificationCategoryToUser(int notificationCategoryId, int userId)
        {
            var dataModel = new Result();
            try
            {
                var notificationCategory = _notificationCategoryRepository.First(x => x.Id == notificationCategoryId);
                var user = _userRepository.First(x => x.Id == userId);
                user.NotificationCategories.Add(notificationCategory);

                _unitOfWork.Commit();
                dataModel.Success = true;
            }
            catch (Exception exception)
            {
                dataModel.Success = false;
                dataModel.Message = exception.Message;
                _logManager.Error("Kullanıcıya Notification Category ekleme işlemi sırasında bir hata alındı.", exception);
            }

            return dataModel;
        }
        #endregion

        /// <summary>
        /// Replaces the user's notification subscriptions with exactly the selected ids and updates
        /// the mail-notification flag, in one commit.
        /// </summary>
        public Result UpdateAccount(AccountUpdateModel model)
        {
            var result = new Result();
            try
            {

                var user = _userRepository.Single(p => p.Id.Equals(model.Id));

                user.SendNotificationsByMail = model.SendNotificationsByMail;

                user.NotificationCategories.Clear();
                // SelectedNotificationCategoryIds must be non-null; an empty array leaves the user
                // with no categories after the Clear above.
                if (model.SelectedNotificationCategoryIds.Length > 0)
                {
                    foreach (var notificationCategoryId in model.SelectedNotificationCategoryIds)
                    {
                        user.NotificationCategories.Add(_notificationCategoryRepository.First(x => x.Id.Equals(notificationCategoryId)));
                    }
                }


                _userRepository.Update(user);
                _unitOfWork.Commit();
                result.Message = string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("UserInformation"));
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Message = exception.Message;
                _logManager.Error("Kullanıcı bilgileri güncellenemedi!", exception);
            }
            return result;
        }

        /// <summary>
        /// Loads only the fields of the account settings form, by Id and regardless of the deleted
        /// or active flags.
        /// </summary>
        public Result<AccountUpdateModel> GetUserAccount(int userId)
        {
            var dataModel = new Result<AccountUpdateModel>();
            try
            {
                AccountUpdateModel response = new AccountUpdateModel();

                var user = _userRepository.Single(p => p.Id.Equals(userId));

                response.Id = user.Id;
                response.FirstName = user.FirstName;
                response.LastName = user.LastName;
                // No subscriptions gives a one-element array holding 0, matching the role and tag
                // arrays in Get.
                response.SelectedNotificationCategoryIds = user.NotificationCategories.Count > 0 ? user.NotificationCategories.Select(x => x.Id).ToArray() : new int[1];
                response.SendNotificationsByMail = user.SendNotificationsByMail;

                dataModel.Data = response;
                dataModel.Message = "Kullanıcı başarıyla alındı.";
                dataModel.Success = true;
            }
            catch (Exception exception)
            {
                dataModel.Message = exception.Message;
                _logManager.Fatal("Kullanıcı alınamadı!!!", exception);
            }
            return dataModel;
        }

        /// <summary>
        /// Checks only EmailAddress, so an inactive or soft-deleted user with the same address
        /// still counts as existing.
        /// </summary>
        public bool IsUserExist(UserCreateModel model)
        {
            var user = _userRepository
                            .Find(x => x.EmailAddress == model.EmailAddress)
                            .FirstOrDefault();

            return user != null;
        }

        public Result PasswordUpdate(Ghost.Model.Membership.User.NewPasswordModel model)
        {
            var result = new Result();
            try
            {
                // The form sets the first password of an invited user (one created without a
                // password); an account that already has one is not changed here.
                var user = _userRepository.Find(x => x.EmailAddress == model.Email && x.Password == null && x.IsActive && !x.IsDeleted)
                .FirstOrDefault();

                // A user who already has a password, or is inactive or deleted, falls into the
                // not-found branch, and the message names the email.
                if (user != null)
                    user.Password = BCrypt.Net.BCrypt.HashPassword(model.Password);
                else
                {
                    result.Message = model.Email + " kullanıcısı bulunmamaktadır.";
                    result.Success = false;
                    return result;
                }

                // The new hash is saved in one commit; on success the user can log in through
                // CheckUser's local path.
                _userRepository.Update(user);
                _unitOfWork.Commit();
                result.Success = true;
                result.Message = "Şifre başarıyla oluşturuldu.";
            }
            catch (Exception exception)
            {
                result.Message = exception.Message;
                _logManager.Fatal("Şifre oluşturulamadı.", exception);
            }
            return result;
        }

        #endregion
    }
}
