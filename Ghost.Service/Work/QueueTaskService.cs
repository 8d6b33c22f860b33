/*
 * Keeps a queue of tasks for robots. It creates tasks as NotStarted, changes a task's status,
 * marks tasks Deleted instead of removing them, and hands out a robot's next NotStarted task after
 * moving it to InProgress. Each public method does its repository work, then commits through the
 * unit of work. On any exception it returns a Result with Success false and the exception message,
 * and logs the error instead of rethrowing, so callers must check Success.
 */
using System;
using Ghost.Core.Linq;
using Ghost.Core.Logging;
using Ghost.Repository.Robotic;
using Ghost.Core.Data;
using Ghost.Entity.Work;
using Ghost.Model.Work;
using Ghost.Repository.Work;
using Ghost.Core.Types;

namespace Ghost.Service.Work
{
    public class QueueTaskService : IQueueTaskService
    {
        private readonly IQueueTaskRepository _queueTaskRepository;
        private readonly IRobotRepository _robotRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        public QueueTaskService(IQueueTaskRepository queueTaskRepository, IRobotRepository robotRepository, IUnitOfWork unitOfWork, ILogManager logManager)
        {
            _queueTaskRepository = queueTaskRepository;
            _robotRepository = robotRepository;
            _unitOfWork = unitOfWork;
            _logManager = logManager;
        }

        public Result Create(QueueTaskCreateModel model)
        {
            var result = new Result();

            try
            {
                var queueTask = new QueueTask
                {
                    Name = model.Name,
                    Message = model.Message,
                    Status = Core.Enums.QueueTaskStatus.NotStarted
                };

                // A RobotId of 0 means no robot, so the task is saved with Robot left unset and
                // Get will never pick it up for any robot.
                if (model.RobotId != 0)
                {
                    var robot = _robotRepository.Single(p => p.Id == model.RobotId);
                    queueTask.Robot = robot;
                }

                _queueTaskRepository.Add(queueTask);
                // The Add is persisted together with this Commit; an exception from either one
                // skips the success flag and is reported through the catch below.
                _unitOfWork.Commit();

                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("QueueTask eklenirken bir hata alındı.", exception);
            }

            return result;
        }

        public Result Update(QueueTaskUpdateModel model)
        {
            var result = new Result();

            try
            {
                var queueTask = _queueTaskRepository.First(p => p.Id.Equals(model.Id));

                // Only Status is taken from the model; name, message and robot keep their stored
                // values.
                queueTask.Status = model.Status;

                _queueTaskRepository.Update(queueTask);
                _unitOfWork.Commit();

                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("QueueTask güncellenirken bir hata alındı.", exception);
            }

            return result;
        }

        public Result Delete(int id)
        {
            var result = new Result();

            try
            {
                var queueTask = _queueTaskRepository.First(p => p.Id == id);

                // This is a soft delete: the row stays, and because Get only selects NotStarted
                // tasks, a Deleted task is no longer handed out.
                queueTask.Status = Core.Enums.QueueTaskStatus.Deleted;

                _queueTaskRepository.Update(queueTask);
                _unitOfWork.Commit();

                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("QueueTask silinirken bir hata alındı.", exception);
            }

            return result;
        }

        public Result<QueueTaskModel> Get(int robotId)
        {
            var result = new Result<QueueTaskModel>();

            try
            {
                // Takes the first NotStarted task assigned to the given robot.
                var queueTask = _queueTaskRepository.First(p => p.Robot.Id == robotId && p.Status == Core.Enums.QueueTaskStatus.NotStarted);

                // An empty queue still counts as success: Data stays unset and the message reads
                // "No task!", so callers tell the cases apart by Data, not by Success.
                if (queueTask is null)
                {
                    result.Success = true;
                    result.Message = "No task!";
                    return result;
                }

                // The task is marked InProgress and committed before the model is built, so a
                // later call for the same robot moves on to a different NotStarted task.
                queueTask.Status = Core.Enums.QueueTaskStatus.InProgress;

                _queueTaskRepository.Update(queueTask);
                _unitOfWork.Commit();

                var model = new QueueTaskModel
                {
                    Id = queueTask.Id,
                    Name = queueTask.Name,
                    Message = queueTask.Message,
                    Status = queueTask.Status,
                    RobotId = queueTask.Robot.Id
                };

                result.Data = model;
                result.Success = true;
            }
            catch (Exception exception)
            {
                result.Success = false;
                result.Message = exception.Message;
                _logManager.Error("QueueTask bulunurken bir hata alındı.", exception);
            }

            return result;
        }
    }
}
