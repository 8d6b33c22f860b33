/*
 * Reads and updates robot records through repositories and a unit of work. GetRobotsIds turns
 * every robot not flagged deleted into an Id and Name list. SetRobotStatus attaches a new status
 * to a robot or overwrites its current one, and commits only when something changed. Both methods
 * catch any exception, return it as an unsuccessful Result that carries the exception message, and
 * log it rather than rethrowing.
 */
using Ghost.Core.Data;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Robotic;
using Ghost.Model.Robotic;
using Ghost.Repository.Robotic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ghost.Service.Robotic
{
    public class RobotStatusService : IRobotStatusService
    {
        private readonly IRobotRepository _robotRepository;
        private readonly IRobotStatusRepository _robotStatusRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        private readonly Core.IWorkContext _workContext;
        private readonly IRedisStore _redisStore;

        public RobotStatusService(
            IRobotRepository robotRepository,
            IUnitOfWork unitOfWork,
            ILogManager logManager,
            Core.IWorkContext workContext,
            IRedisStore redisStore,
            IRobotStatusRepository robotStatusRepository)
        {
            _robotRepository = robotRepository;
            _robotStatusRepository = robotStatusRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
            _workContext = workContext;
            _redisStore = redisStore;
        }

        public Result<List<RobotListModel>> GetRobotsIds()
        {
            var result = new Result<List<RobotListModel>>();
            try
            {
                // The IsDeleted filter and the projection come before ToList, so the list holds
                // only the Id and Name of robots not marked deleted.
                var q = _robotRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false)).Select(p => new RobotListModel
                {
                    Id = p.Id,
                    Name = p.Name
                }).ToList();
                result.Data = q;
                result.Success = true;
            }

            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Robotlar getirilirken bir hata alındı.", e);
            }
            return result;
        }

        public Result SetRobotStatus(int robotId, string robotStatus)
        {
            var response = new Result();
            try
            {
                var robot = _robotRepository.Single(p => p.Id == robotId);
                var isRobotStatusNull = robot.RobotStatus == null;
                // This is computed before the status is overwritten below, because a comparison
                // made afterwards would always see the new value and never find a change. For
                // example, with "Idle" stored, a call with "Idle" gives false and nothing is
                // saved, while a call with "Busy" gives true.
                var isStatusChanged = isRobotStatusNull || robot.RobotStatus.Status != robotStatus;
                if (isRobotStatusNull)
                {
                    var newRobotStatus = new RobotStatus { Status = robotStatus };
                    _robotStatusRepository.Add(newRobotStatus);
                    // This commit stores the new status row before it is linked to the robot. The
                    // link itself is saved by the Update and commit further down, which always run
                    // in this branch because isStatusChanged is true when no status existed.
                    _unitOfWork.Commit();
                    robot.RobotStatus = newRobotStatus;
                }
                else { robot.RobotStatus.Status = robotStatus; }


                if (isStatusChanged)
                {
                    _robotRepository.Update(robot);
                    _unitOfWork.Commit();
                }
                response.Success = true;
            }
            catch (Exception e)
            {
                response.Success = false;
                response.Message = e.Message;
                _logManager.Error("RobotStatus güncellenirken bir hata alındı.", e);
            }
            return response;
        }
    }

}
