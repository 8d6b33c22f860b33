/*
 * Records user activity and sends an alarm mail when a user runs scenarios more often in one day
 * than allowed. Create copies a UserActionCreateModel onto a new UserAction, turns the scenario
 * and user ids into entities, and commits it. ControlRunTresholdCounter reads the current user
 * from the work context and counts that user's "Run Scenario" actions dated today. When that count
 * first passes the user's threshold, it mails every active user who has alarm mail turned on. Each
 * method reports failure through the returned Result and logs the exception instead of throwing
 * it.
 */
using Ghost.Core;
using Ghost.Core.Communication;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Membership;
using Ghost.Entity.Robotic;
using Ghost.Model.Membership;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;
using Ghost.Service.Membership;
using System;
using System.Linq;

namespace Ghost.Service.Robotic
{
    public class UserActionService : IUserActionService
    {
        private readonly IUserActionRepository _userActionRepository;
        private readonly IScenarioRepository _scenarioRepository;
        private readonly IUserRepository _userRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        private readonly IWorkContext _workContext;
        private readonly IRedisStore _redisStore;
        private readonly IEmailSender _emailSender;


        public UserActionService(
             IUserActionRepository userActionRepository,
             IUserRepository userRepository,
             IScenarioRepository scenarioRepository,
             IUnitOfWork unitOfWork,
             ILogManager logManager,
             IWorkContext workContext,
             IRedisStore redisStore,
             IEmailSender emailSender
        )
        {
            _userActionRepository = userActionRepository;
            _scenarioRepository = scenarioRepository;
            _userRepository = userRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _redisStore = redisStore;
            _emailSender = emailSender;
        }

        public Result Create(UserActionCreateModel model)
        {
            var result = new Result<int>();

            try
            {
                // An id of 0 means no link, so Scenario or User stays null. A non-zero id is
                // looked up only among records not flagged deleted.
                var entity = new UserAction
                {
                    Scenario = model.ScenarioId != 0 ? _scenarioRepository.Single(p => p.Id == model.ScenarioId && p.IsDeleted.Equals(false)) : null,
                    User = model.UserId != 0 ? _userRepository.Single(p => p.Id == model.UserId && p.IsDeleted.Equals(false)) : null,
                    NtUser = model.NtUser,
                    Machine = model.Machine,
                    ActivityTitle = model.ActivityTitle,
                    ActivityDescription = model.ActivityDescription,
                    Domain = model.Domain,
                    IpAddress = model.IpAddress,
                    GhwName = model.GhwName,
                    ActivityType = model.ActivityType,
                    MacAddress = model.MacAddress

                };
                _userActionRepository.Add(entity);
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kullanıcı aksiyonu eklenirken bir hata alındı.", e);
            }
            return result;
        }

        public Result ControlRunTresholdCounter()
        {
            var result = new Result<int>();

            try
            {
                var currentUser = _workContext.CurrentUser;
                var userId = currentUser.UserId;

                var user = _userRepository.First(x => x.Id == userId);
                // Users without GenerateThresholdAlarm are skipped entirely and still get a
                // successful Result.
                if (user.GenerateThresholdAlarm)
                {
                    // ToList loads all of the user's Run Scenario actions into memory, and the
                    // date part of InsertedDate is then compared with today. The Where is
                    // deferred, so it runs again each time runActionsToday is enumerated below.
                    var runActionsToday = _userActionRepository.Find(x => x.User.Id == userId && x.ActivityType == "Run Scenario").ToList().Where(p => p.InsertedDate.Date.Equals(DateTime.Today.Date));
                    var actionsCount = runActionsToday.Count();
                    // If there are no run actions today, Max on the empty sequence throws
                    // InvalidOperationException, and the catch turns that into an unsuccessful
                    // Result and an error log.
                    var maxId = runActionsToday.Max(x => x.Id);
                    // The description of today's action with the highest Id is placed in the mail
                    // text.
                    var activityDescription = runActionsToday.First(x => x.Id.Equals(maxId)).ActivityDescription;
                    // The addresses of every active user with SendAlarmMail are joined with
                    // semicolons. If none match, the string is empty and no mail is sent.
                    var recipients = string.Join(";", _userRepository.Find(x => x.SendAlarmMail && x.IsActive).Select(t => t.EmailAddress).ToArray());
                    // A null or zero threshold turns the alarm off.
                    if (user.StudioRunThreshold.GetValueOrDefault() != 0)
                    {
                        // Testing for equality rather than greater-than sends only one mail per
                        // day. With a threshold of 5, the mail goes out when the sixth run today
                        // is counted, and the seventh and later runs do not match.
                        if (actionsCount == ((user.StudioRunThreshold.GetValueOrDefault()) + 1) && recipients.Length > 0)
                        {
                            var exceedingMessage = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " - " + user.FirstName + " " + user.LastName + " adlı kullanıcı Studio Run eşik değerini aşmıştır. Aktivite açıklaması : " + activityDescription + " Kullanıcının tanımlı eşik değeri : " + user.StudioRunThreshold.GetValueOrDefault();
                            // The sender account, SMTP host and port come from Assets, and the
                            // mail is sent with high priority.
                            _emailSender.Send(Assets.MailFrom, Assets.MailPassword, "RPA", Assets.SmtpAdress, Assets.SmtpPort, true, recipients, "", "Studio Run Eşik Alarmı", exceedingMessage, Core.Enums.Priority.High);
                        }
                    }
                }
                // Success is set to true whether or not a mail was sent.
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kullanıcı Studio Run kontrol edilirken bir hata alındı.", e);
            }
            return result;
        }
    }
}
