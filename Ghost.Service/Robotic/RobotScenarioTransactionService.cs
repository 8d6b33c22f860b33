/*
 * Records robot scenario runs as transaction rows: it opens one when a robot starts a scenario,
 * closes it with an end time, error flag or message, counts successful processes, and lists open
 * or all runs. Each public method wraps its work in try/catch and reports through a Result with
 * Success, Message and, where typed, Data, logging failures instead of throwing them. Writes go
 * through the repositories and are persisted by the unit of work's Commit call. Create closes
 * still-open runs of the same robot before adding the new one. The error and success-count methods
 * locate a run by transaction, robot and scenario ids together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Robotic;
using Ghost.Model.Robotic.RobotScenarioTransaction;
using Ghost.Repository.Robotic;
using Ghost.Core.Helpers;
using Ghost.Model.Robotic;
namespace Ghost.Service.Robotic
{
    public class RobotScenarioTransactionService : IRobotScenarioTransactionService
    {
        private readonly IRobotScenarioTransactionRepository _robotScenarioTransactionRepository;
        private readonly IRobotRepository _robotRepository;
        private readonly IScenarioRepository _scenarioRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        private readonly IWorkContext _workContext;
        private readonly IRedisStore _redisStore;
        public RobotScenarioTransactionService(IRobotRepository robotRepository, IUnitOfWork unitOfWork,
            ILogManager logManager, IWorkContext workContext, IRedisStore redisStore,
            IScenarioRepository scenarioRepository, IRobotScenarioTransactionRepository robotScenarioTransactionRepository)
        {
            _robotScenarioTransactionRepository = robotScenarioTransactionRepository;
            _robotRepository = robotRepository;
            _scenarioRepository = scenarioRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _redisStore = redisStore;
        }
        /// <summary>
        /// Closes the robot's open runs, adds a new run with the current start time and stamps the
        /// robot's LastRunTime, all before one Commit. On success Data holds the new transaction
        /// id; on any later exception Success is false and Message carries the exception text.
        /// </summary>
        public Result<int> Create(RobotScenarioTransactionCreateModel model)
        {
            var result = new Result<int>();
            try
            {
                // This inner try keeps a failure while closing old runs from blocking the new run:
                // the error is only logged and creation continues. An open run is one whose
                // EndDate is null, and this query does not filter on IsDeleted.
                try
                {
                    var notCompletedTransactions = _robotScenarioTransactionRepository.GetQueryable()
                       .Where(p => p.Robot.Id == model.RobotId && p.EndDate == null).ToList();
                    // With two open runs for robot 5, both get the same current time as EndDate
                    // and are updated before the new run is added below.
                    if (notCompletedTransactions.Count > 0)
                    {
                        foreach (var notCompletedTransaction in notCompletedTransactions)
                        {
                            notCompletedTransaction.EndDate = DateTime.Now;//Bitiş tarihi girilmeyen işlemlere şimdiki zamanı veriyoruz.
                            _robotScenarioTransactionRepository.Update(notCompletedTransaction);
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logManager.Error("Tamamlanmamış transactionlar getirilirken bir hata alındı.",exception);
                }
                // Both the scenario and the robot lookups exclude rows flagged as deleted, while
                // the robot re-read below does not.
                var scenario = _scenarioRepository.Single(p => p.Id == model.ScenarioId && p.IsDeleted.Equals(false));
                var entity = new RobotScenarioTransaction
                {
                    Robot = _robotRepository.Single(p => p.Id == model.RobotId&&p.IsDeleted.Equals(false)),
                    Scenario = scenario,
                    StartDate = DateTime.Now
                };
                _robotScenarioTransactionRepository.Add(entity);
                // The robot is read again with First rather than reusing the entity set on the
                // transaction, then its LastRunTime is set to now.
                var robot = _robotRepository.First(p=>p.Id == model.RobotId);
                robot.LastRunTime = DateTime.Now;
                _robotRepository.Update(robot);
                // This is the only Commit in Create, so the closed runs, the new run and the
                // robot's LastRunTime are saved by this one call.
                _unitOfWork.Commit();
                // The id is read only after Commit has run.
                result.Data = entity.Id;
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Transaction eklenirken bir hata alındı.", exception);
            }
            return result;
        }
        /// <summary>
        /// Ends a run by setting EndDate to now and, only when a non-empty message is given,
        /// overwrites Message; a null or empty message keeps the stored text.
        /// </summary>
        public Result Update(RobotScenarioTransactionUpdateModel model)
        {
            var result = new Result();
            try
            {
                // Only a run that is not flagged as deleted is matched; a lookup failure ends in
                // the catch below with Success false.
                var entity = _robotScenarioTransactionRepository.Single(p => p.Id == model.Id && p.IsDeleted.Equals(false));
                entity.EndDate = DateTime.Now;
                if(!String.IsNullOrEmpty(model.Message))
                {
                    entity.Message = model.Message;
                }
                _robotScenarioTransactionRepository.Update(entity);
                    _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Transaction güncellenirken bir hata alındı.", exception);
            }
            return result;
        }
        /// <summary>
        /// Lists open runs, meaning EndDate is null and the row is not deleted, with only the run
        /// id and the robot's id and name.
        /// </summary>
        public Result<List<RobotScenarioTransactionListModel>> GetNotEndTransactions()
        {
            var result = new Result<List<RobotScenarioTransactionListModel>>();
            try
            {
                result.Data = _robotScenarioTransactionRepository.GetQueryable().Where(p => p.EndDate.Equals(null) && p.IsDeleted.Equals(false))
                    .Select(transaction => new RobotScenarioTransactionListModel
                    {
                        Id = transaction.Id,
                        RobotId = transaction.Robot.Id,
                        RobotName = transaction.Robot.Name,
                    }).ToList();
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Transactionlar getirilirken bir hata alındı.", exception);
                // The base exception is logged as a second entry so the innermost cause's message
                // is recorded next to the outer one.
                _logManager.Error("Base Exception: " + exception.GetBaseException()?.Message,exception.GetBaseException());
            }
            return result;

        }
        /// <summary>
        /// Returns the same open runs as GetNotEndTransactions but with the robot's description,
        /// mail recipients and WorkingThreshold plus the scenario, giving a caller what it needs to
        /// compare running time against the threshold.
        /// </summary>
        public Result<List<RobotWorkingThresholdModel>> GetNotEndTransactionsForCheckThreshold()
        {
            var result = new Result<List<RobotWorkingThresholdModel>>();
            try
            {
                result.Data = _robotScenarioTransactionRepository.GetQueryable().Where(p => p.EndDate.Equals(null) && p.IsDeleted.Equals(false))
                    .Select(transaction => new RobotWorkingThresholdModel
                    {
                        Id = transaction.Id,
                        RobotId = transaction.Robot.Id,
                        RobotName = transaction.Robot.Name,
                        RobotDescription = transaction.Robot.Description,
                        ScenarioId = transaction.Scenario.Id,
                        ScenarioName = transaction.Scenario.Name,
                        InfoMailSendTo = transaction.Robot.InfoMailSendTo,
                        StartDate = transaction.InsertedDate,
                        WorkingThreshold=transaction.Robot.WorkingThreshold
                    }).ToList();
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Transactionlar getirilirken bir hata alındı.", exception);
            }
            return result;

        }
        /// <summary>
        /// Marks a run as failed and ends it now; the run must match transaction, robot and
        /// scenario ids at once.
        /// </summary>
        public Result UpdateErrorStatus(RobotScenarioTransactionManipulationModel model)
        {
            var result = new Result();
            try
            {
                // When several rows matched, the one with the highest id would be chosen; when
                // none match, FirstOrDefault gives null and setting IsError throws, so the catch
                // returns Success false.
                var entity = _robotScenarioTransactionRepository.Find(p =>
                    p.Id == model.TransactionId && p.Robot.Id == model.RobotId && p.Scenario.Id == model.ScenarioId)
                    .OrderByDescending(p=>p.Id).FirstOrDefault();
                entity.IsError = true;
                entity.EndDate = DateTime.Now;
                _robotScenarioTransactionRepository.Update(entity);
                _unitOfWork.Commit();
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Transaction hata durumu güncellenirken bir hata alındı.", exception);
            }
            return result;
        }

        /// <summary>
        /// Adds one to the success count of the matching run and commits each increment separately.
        /// </summary>
        public Result UpdateSuccessProcessCount(RobotScenarioTransactionManipulationModel model)
        {
            var result = new Result();
            try
            {
                try
                {
                    var entity = _robotScenarioTransactionRepository.Find(p =>
                            p.Id == model.TransactionId && p.Robot.Id == model.RobotId && p.Scenario.Id == model.ScenarioId)
                        .OrderByDescending(p => p.Id).FirstOrDefault();
                    if (entity!=null)
                    {
                        // A run at count 3 becomes 4 after one call; two calls give 5, each with
                        // its own Commit.
                        entity.SuccessProcessCount+=1;
                        _robotScenarioTransactionRepository.Update(entity);
                        _unitOfWork.Commit();
                    }
                }
                catch (Exception exception)
                {
                    // An error here is only logged, and a run that is not found is skipped above.
                    // The outer result still reports success, so neither surfaces as a failure.
                    _logManager.Error($"{model.RobotId} idli robot ve {model.ScenarioId} idli senaryo için tamamlanmamış transaction bulunamadı.", exception,"update_transaction_success");
                }
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Transaction başarılı işlem sayısı güncellenirken bir hata alındı.", exception,"update_transaction_success");
            }
            return result;
        }
        /// <summary>
        /// Returns every transaction row, including deleted and inactive ones, mapped to the
        /// licence model, with a localized success message built from two resource entries.
        /// </summary>
        public Result<List<RobotScenarioTransactionLicenceModel>> GetAll()
        {
            var response = new Result<List<RobotScenarioTransactionLicenceModel>>();
            try
            {
                var models = _robotScenarioTransactionRepository.GetAll().Select(p => new RobotScenarioTransactionLicenceModel
                {
                    Id = p.Id,
                    RobotId = p.Robot.Id,
                    ScenarioId = p.Scenario.Id,
                    StartDate = p.StartDate,
                    EndDate = p.EndDate,
                    IsAvtive = p.IsActive,
                    IsDeleted = p.IsDeleted,
                    IsError = p.IsError,
                    SuccessProcessCount = p.SuccessProcessCount,
                    InsertedDate = p.InsertedDate,
                    InsertedUser = p.InsertedUser,
                    InsertedUserId = p.InsertedUserId,
                    UpdatedDate = p.UpdatedDate,
                    UpdatedUser = p.UpdatedUser,
                    UpdatedUserId = p.UpdatedUserId,
                }
                );
                response.Data = models.ToList();
                // The format string comes from the GetSuccessAll resource and its placeholder is
                // filled with the RobotTransactions resource text for the current culture.
                response.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetSuccessAll"), CultureHelper.GetCurrentCultureResourceValueByName("RobotTransactions"));
                response.Success = true;
            }
            catch (Exception exception)
            {
                // Unlike the other methods, this catch logs at Fatal level and does not assign
                // Success, so it keeps whatever value the Result starts with.
                _logManager.Fatal("Robot Transactionların tümü alınırken bir hata oluştu!", exception);
                response.Message = exception.Message;
            }
            return response;
        }

        /// <summary>
        /// Returns the success count of the run matching all three ids.
        /// </summary>
        public Result<int> GetSuccessProcessCount(RobotScenarioTransactionManipulationModel model)
        {
            var result = new Result<int>();
            try
            {
                try
                {
                    var entity = _robotScenarioTransactionRepository.Find(p =>
                            p.Id == model.TransactionId && p.Robot.Id == model.RobotId && p.Scenario.Id == model.ScenarioId)
                        .OrderByDescending(p => p.Id).FirstOrDefault();
                    // When no run matches, entity is null and this line throws; the inner catch
                    // only logs, so Data keeps its default of 0 while Success is still set true
                    // below.
                    result.Data = entity.SuccessProcessCount;
                    result.Success = true;
                }
                catch (Exception exception)
                {
                    _logManager.Error($"{model.RobotId} idli robot ve {model.ScenarioId} idli senaryo için tamamlanmamış transaction bulunamadı.", exception, "get_transaction_success");
                }
                // Success is set true here even after the inner catch, so a caller cannot tell a
                // missing run from a run whose count is 0.
                result.Success = true;
            }catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("Transaction başarılı işlem sayisi getirilirken bir hata alındı.", exception, "get_transaction_success");
            }
            return result; 
        }
    }
}
