/*
 * Reads, adds, edits and soft-deletes the items of named work queues. The queue operations return
 * a Result whose Success and Message report the outcome. Queues are looked up by id or name among
 * active, non-deleted rows, and their items are reached through the queue's QueueDataItems
 * collection. Changes go through the item and queue repositories and are saved by committing the
 * shared unit of work, often once per item. New items take the next RowNumber after the queue's
 * highest, start as New, and are usually stamped with an Orchestrator-, Studio- or
 * Robot-{id}-{name} label. A queue's ColumnName holds semicolon-separated column names that line
 * up with each item's semicolon-separated ColumnValues. Robots pull work with GetTransactionItem,
 * which hands out the top New item and marks it Inprocess, and report back with
 * SetTransactionStatus, which can re-queue a failed item as a fresh New row.
 */
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Helpers;
using Ghost.Core.Logging;
using Ghost.Core.Types;
using Ghost.Entity.Work;
using Ghost.Model.Work;
using Ghost.Repository.Work;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Ghost.Service.Work;
using Ghost.Core.Resources;
using Ghost.Entity.Robotic;
using Ghost.Entity.Membership;
using Ghost.Repository.Membership;
using Ghost.Repository.Robotic;

namespace Ghost.Service.Work
{
    /// <summary>
    /// Work done inside each method's try is caught there, logged, and its message copied into the
    /// returned Result. Lookups placed before a try are outside that catch, so their exceptions
    /// reach the caller instead.
    /// </summary>
    public class QueueDataItemService : IQueueDataItemService
    {
        /// <summary>
        /// The item repository serves id lookups through Single and marks changed items through
        /// Update. New items are never added through it: they are appended to a queue's
        /// QueueDataItems collection and saved by a commit.
        /// </summary>
        private readonly IQueueDataItemRepository _queueDataItemRepository;
        private readonly IQueueDataRepository _queueDataRepository;
        private readonly ILogManager _logManager;
        /// <summary>
        /// Commit saves every pending change made through the repositories. Most loops commit once
        /// per item, so an exception partway through keeps the items already saved.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        /// <summary>
        /// CurrentUser.UserId identifies the signed-in user, whose UserName goes into the
        /// Orchestrator- and Studio- labels and into retry copies.
        /// </summary>
        private readonly IWorkContext _workContext;
        private readonly IUserRepository _userRepository;
        private readonly IRobotRepository _robotRepository;
        public QueueDataItemService(IQueueDataItemRepository queueDataItemRepository, IQueueDataRepository queueDataRepository, ILogManager logManager, IUnitOfWork unitOfWork, IWorkContext workContext, IUserRepository userRepository, IRobotRepository robotRepository)
        {
            _queueDataItemRepository = queueDataItemRepository;
            _queueDataRepository = queueDataRepository;
            _logManager = logManager;
            _unitOfWork = unitOfWork;
            _workContext = workContext;
            _userRepository = userRepository;
            _robotRepository = robotRepository;
        }
        /// <summary>
        /// Kuyruk verilerini getirir.
        /// </summary>
        /// <param name="id">QueueId değeri</param>
        /// <returns>Kuyruk verileri liste olarak döndürür.</returns>

        public Result<List<QueueDataItemListModel>> GetList(int id)
        {
            Result<List<QueueDataItemListModel>> result = new Result<List<QueueDataItemListModel>>();
            try
            {
                // The queue is chosen by id among active, non-deleted queues, and its whole item
                // collection is listed.
                var queueData = _queueDataRepository.GetAll().Where(x => x.Id.Equals(id) && x.IsActive && !x.IsDeleted).FirstOrDefault();
                // Each item becomes one row. Column repeats the queue's ColumnName on every row so
                // the caller can split it alongside the item's ColumnValues. ProcessTime comes
                // from InsertedDate, and LastWorkStart and LastWorkEnd both come from UpdatedDate.
                var data = queueData.QueueDataItems.Select(x => new QueueDataItemListModel
                {
                    Id = x.Id,
                    RowNumber = x.RowNumber,
                    Reference = x.Reference,
                    ProcessingRobot = x.ProcessingRobot,
                    Priority = x.Priority,
                    ProcessTime = x.InsertedDate,
                    LastWorkStart = x.UpdatedDate,
                    LastWorkEnd = x.UpdatedDate,
                    Status = x.Status,
                    InsertedUserProfile = x.InsertedUserProfile,
                    QueueID = id,
                    Column = queueData.ColumnName,
                    Row = x.ColumnValues,
                    ErrorCount = x.ErrorCount,
                }).OrderByDescending(x => x.Priority);

                // ToList runs the projection and the sort, largest Priority value first; equal
                // priorities keep collection order because the sort is stable. No item filter is
                // applied, so Deleted and soft-deleted items are listed too.
                result.Data = data.ToList();
                result.Message = "Kuyruk öğe verilerinin tümü başarıyla alındı";
                result.Success = true;
            }

            catch (Exception ex)
            {
                _logManager.Fatal("Kuyruk verilerini alırken bir hata oluştu", ex);
                result.Message = ex.Message;
            }

            return result;
        }
        /// <summary>
        /// Kuyruk öğesi bilgisi getirir.
        /// </summary>
        /// <param name="queueItemId"></param>
        /// <returns>Kuyruk öğesi bilgilerini döndürür.</returns>
        public Result<QueueDataItemUpdateModel> Get(int queueItemId)
        {
            Result<QueueDataItemUpdateModel> result = new Result<QueueDataItemUpdateModel>();

            try
            {
                var update = new QueueDataItemUpdateModel();

                // The item is found by id whatever its IsDeleted, IsActive or Status values.
                var queueDataItem = _queueDataItemRepository.Single(p => p.Id.Equals(queueItemId));
                update.ID = queueDataItem.Id;
                update.Priority = queueDataItem.Priority;
                update.Status = queueDataItem.Status;
                update.ColumnValue = queueDataItem.ColumnValues;

                // The queue is the active one that holds an item with this id.
                update.QueueID = _queueDataRepository.GetAll().Where(x => x.QueueDataItems != null && x.QueueDataItems.Count() != 0 && x.QueueDataItems.Any(y => y.Id == queueItemId) && !x.IsDeleted && x.IsActive)
                                                        .FirstOrDefault().Id;

                result.Data = update;
                result.Message = "Kuyruk öğe bilgisi başarıyla alındı.";
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Fatal("Kuyruk öğe bilgisi alınamadı!!!", e);

            }
            return result;
        }
        /// <summary>
        /// Kuyruk öğesi ve kuyruk bilgisi getirir.
        /// </summary>
        /// <param name="queueItemId"></param>
        /// <returns>Kuyruk öğesi ve Kuyruk bilgilerini döndürür.</returns>
        public Result<QueueDataItemUpdateModel> GetItemAndQueue(int queueItemId, int queueId)
        {
            Result<QueueDataItemUpdateModel> result = new Result<QueueDataItemUpdateModel>();

            try
            {
                var update = new QueueDataItemUpdateModel();

                // The caller must pass the queue that owns the item. The two lookups are
                // independent, so ColumnName simply comes from queueId's queue, and a mismatched
                // pair returns columns that do not line up with ColumnValue.
                var queueDataItem = _queueDataItemRepository.Single(p => p.Id.Equals(queueItemId));
                var queueData = _queueDataRepository.Single(x => x.Id == queueId && x.IsDeleted == false && x.IsActive == true);
                update.ID = queueDataItem.Id;
                update.ColumnValue = queueDataItem.ColumnValues;
                update.ColumnName = queueData.ColumnName;
                // This is the text SetTransactionStatus stored when the item was marked Fail. It
                // is an empty string after any later non-Fail status.
                update.ErrorMessage = queueDataItem.ErrorMessage;

                result.Data = update;
                result.Message = "Kuyruk öğe bilgisi başarıyla alındı.";
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Fatal("Kuyruk öğe bilgisi alınamadı!!!", e);

            }
            return result;
        }
        /// <summary>
        /// Kuyruk öğesini günceller.
        /// </summary>
        /// <param name="model">Kuyruk öğe bilgileri</param>
        /// <returns>Döndürmez</returns>

        public Result Update(QueueDataItemUpdateModel model)
        {
            Result result = new Result();

            try
            {
                var queueItem = _queueDataItemRepository.Single(p => p.Id.Equals(model.ID));
                // The current user is looked up only for its UserName, which stamps
                // ProcessingRobot with the Orchestrator- label.
                var user = _userRepository.GetAll().Where(x => x.Id == _workContext.CurrentUser.UserId).FirstOrDefault();

                // Only Status, Priority and ProcessingRobot are written. The model's ColumnValue
                // is not copied back to the item.
                queueItem.Status = model.Status;

                queueItem.Priority = model.Priority;
                queueItem.ProcessingRobot= "Orchestrator-" + user.UserName;

                _queueDataItemRepository.Update(queueItem);

                // The item is committed before its queue is fetched, so the recount below sees the
                // edited status.
                _unitOfWork.Commit();

                // The owning queue is found the same way as in Get. Once the item is saved,
                // RemainingItems is recounted to match the edited status.
                var queueData = _queueDataRepository.GetAll().Where(x => x.QueueDataItems != null && x.QueueDataItems.Count() != 0 && x.QueueDataItems.Any(y => y.Id == model.ID) && !x.IsDeleted && x.IsActive)
                                                        .FirstOrDefault();
                // Example: a queue whose items are New, New and Inprocess. An edit that sets one
                // New item to Success gives RemainingItems 1.
                queueData.RemainingItems = queueData.QueueDataItems.Where(y => y.Status == QueueDataStatus.New).Count();
                _queueDataRepository.Update(queueData);
                // This second commit saves only the count. If it fails, the item edit committed
                // above stays saved while the Result reports the failure.
                _unitOfWork.Commit();
                // The action resource, here UpdateSuccess, is a format string for the current
                // culture. The entity resource fills its placeholder.
                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("QueueDataItemInformation"));
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Error("Kuyruk öğe bilgileri güncellenemedi!", e);

            }

            return result;
        }
        /// <summary>
        /// Kuyruk öğesini siler.
        /// </summary>
        /// <param name="queueItemId">Kuyruk öğe id'si</param>
        /// <returns>Döndürmez</returns>

        public Result Delete(int queueItemId)
        {
            Result result = new Result();

            try
            {
                var queueItem = _queueDataItemRepository.Single(p => p.Id.Equals(queueItemId));
                var user = _userRepository.GetAll().Where(x => x.Id == _workContext.CurrentUser.UserId).FirstOrDefault();

                // Only an item with IsDeleted set and IsActive cleared counts as already deleted
                // and returns a DeleteError failure without changes. An item in any other flag
                // combination is deleted again.
                if (queueItem.IsDeleted && !queueItem.IsActive)
                {

                    result.Success = false;
                    result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteError"));

                    return result;
                }

                // Deletion is soft: the row stays, with both flags flipped and Status set to
                // Deleted, so the status filters in DeleteItems and DeleteAllQueueItem skip it
                // afterwards. Unlike Update, this leaves the queue's RemainingItems as it was.
                queueItem.IsDeleted = true;
                queueItem.IsActive = false;
                queueItem.Status = QueueDataStatus.Deleted;
                queueItem.ProcessingRobot = "Orchestrator-" + user.UserName;

                _queueDataItemRepository.Update(queueItem);

                _unitOfWork.Commit();

                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteQueueDataSuccess"),
                         CultureHelper.GetCurrentCultureResourceValueByName("QueueInformation"));
                result.Success = true;
            }

            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Error("Kuyruk öğesi silinemedi!", e);
            }
            return result;
        }
        /// <summary>
        /// Kuyruk öğesi oluşturur.
        /// </summary>
        /// <param name="itemList">Kuyruk öğe listesi</param>
        /// <returns>Döndürmez</returns>

        public Result CreateQueueDataItem(List<QueueDataItemCreateModel> itemList)
        {
            Result result = new Result();

            // The target queue comes from the first entry's QueueDataId, and every entry is added
            // to that one queue whatever QueueDataId the later entries carry. These lookups run
            // before the try, so their exceptions reach the caller.
            var queueData = _queueDataRepository.GetAll().Where(x => x.Id == itemList.FirstOrDefault().QueueDataId && x.IsActive && !x.IsDeleted).FirstOrDefault();

            var user = _userRepository.GetAll().Where(x => x.Id == _workContext.CurrentUser.UserId).FirstOrDefault();
            // Row numbering continues after the highest RowNumber in the queue, deleted items
            // included. With existing rows 1, 2 and 5, the first new item gets 6 and the next gets
            // 7.
            int rowNumber = queueData.QueueDataItems.Count == 0 ? 0 : queueData.QueueDataItems.OrderByDescending(x => x.RowNumber).FirstOrDefault().RowNumber;
            rowNumber++;

            try
            {
                foreach (var item in itemList)
                {
                    // Every item created here starts New at Low priority with ErrorCount 0 and
                    // carries the Orchestrator- label of the current user.
                    var queueDataItem = new QueueDataItem
                    {
                        InsertedUser= "Orchestrator-" + user.UserName,
                        ColumnValues = item.ColumnValues,
                        IsActive = true,
                        IsDeleted = false,
                        LastWorkEnd = null,
                        LastWorkStart = null,
                        Priority = Priority.Low,
                        Status = QueueDataStatus.New,
                        ProcessingRobot = "Orchestrator-" + user.UserName,
                        RowNumber = rowNumber,
                        Reference = item.Reference,
                        ErrorCount=0
                    };
                    // Adding to the navigation collection and committing inserts the item with
                    // this queue as its owner. Because each item is committed on its own, an
                    // exception partway through keeps the earlier items.
                    queueData.QueueDataItems.Add(queueDataItem);
                    _unitOfWork.Commit();
                    rowNumber++;
                }
                // RemainingItems counts every New item in the queue, old ones included. Three
                // existing New items plus two added gives 5.
                queueData.RemainingItems = queueData.QueueDataItems.Where(y => y.Status == QueueDataStatus.New).Count();
                _queueDataRepository.Update(queueData);
                _unitOfWork.Commit();

                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("QueueData"));
                result.Success = true;

            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk eklenirken bir hata alındı.", e);
            }

            return result;
        }
        /// <summary>
        /// Kuyruk öğe listesine veri girişi yapar.
        /// </summary>
        /// <param name="model">Kuyruk öğe listesi için gerekeli bilgiler</param>
        /// <returns>Döndürmez</returns>

        public Result AddDataItem(QueueDataItemCreateModel model)
        {
            Result result = new Result();
            // When ProcessingRobotId is 0, robot stays a blank instance that is never read, and
            // the Studio- label is used instead.
            Robot robot = new Robot();
            if (model.ProcessingRobotId != 0)
            {
                // Include also loads the robot's Owners, but only Id and Name are read below.
                robot = _robotRepository.GetQueryable().Include(x => x.Owners).Where(x => x.Id == model.ProcessingRobotId && !x.IsDeleted && x.IsActive).FirstOrDefault();
            }
            // The queue is found by name. A missing queue returns the GetNotFound failure before
            // anything is changed.
            var queueData = _queueDataRepository.GetAll().Where(x => x.Name == model.QueueName && x.IsActive && !x.IsDeleted).FirstOrDefault();
            if (queueData == null) return QueueDataNotFound();
            var user = _userRepository.GetAll().Where(x => x.Id == _workContext.CurrentUser.UserId).FirstOrDefault();

            // A null or empty item collection starts numbering at 1. Otherwise numbering continues
            // after the highest existing RowNumber.
            int rowNumber = queueData.QueueDataItems == null || queueData.QueueDataItems.Count == 0 ? 0 : queueData.QueueDataItems.OrderByDescending(x => x.RowNumber).FirstOrDefault().RowNumber;
            rowNumber++;
            // A queue without a ColumnName adopts this item's column layout, committed at once,
            // and later items are mapped onto that layout.
            if (queueData.ColumnName == null)
            {
                queueData.ColumnName = model.ColumnName;
                _queueDataRepository.Update(queueData);
                _unitOfWork.Commit();
            }


            // When the item's columns differ from the queue's, its values are rearranged into the
            // queue's column order before saving. Item columns the queue lacks are dropped.
            if (model.ColumnName != queueData.ColumnName)
            {
                string[] queueColumn = queueData.ColumnName.Split(';');
                string[] itemColumn = model.ColumnName.Split(';');
                // Values are taken by the position of their column name, so ColumnValues must have
                // at least as many entries as ColumnName.
                string[] itemValues = model.ColumnValues.Split(';');
                string[] compBaseArray = new string[queueColumn.Length];
                // Example: queue columns "A;B;C", item columns "C;A" and values "3;1". Pass C
                // writes " ", " ", "3", and pass A sets slot 0 to "1" while keeping the others,
                // giving "1; ;3".
                for (int j = 0; j < itemColumn.Length; j++)
                {
                    for (int i = 0; i < queueColumn.Length; i++)
                    {
                        if (itemColumn[j] == queueColumn[i])
                        {
                            compBaseArray[i] = itemValues[j];
                        }
                        else
                        {
                            // A slot that already holds a value keeps it, and an empty slot gets a
                            // single space, so no joined field is left null.
                            compBaseArray[i] = compBaseArray[i] == " " || compBaseArray[i] != null ? compBaseArray[i] : " ";
                        }

                    }
                }
                model.ColumnValues = string.Join(";", compBaseArray);
            }
            try
            {
                // Both InsertedUserProfile and ProcessingRobot get the Robot-{id}-{name} label
                // when a robot id was given and the Studio- label otherwise. Priority comes from
                // the caller.
                var queueDataItem = new QueueDataItem
                {
                    InsertedUserProfile = model.ProcessingRobotId != 0 ? "Robot-" + robot.Id.ToString() + "-" + robot.Name : "Studio-" + user.UserName,
                    ColumnValues = model.ColumnValues,
                    IsActive = true,
                    IsDeleted = false,
                    LastWorkEnd = null,
                    LastWorkStart = null,
                    Priority = model.Priority,
                    Status = QueueDataStatus.New,
                    ProcessingRobot = model.ProcessingRobotId != 0 ? "Robot-" + robot.Id.ToString() + "-" + robot.Name : "Studio-" + user.UserName,
                    RowNumber = rowNumber,
                    Reference = model.Reference,
                    ErrorCount=0
                };
                // Only the new item is committed here. The queue's RemainingItems is not recounted
                // on this path.
                queueData.QueueDataItems.Add(queueDataItem);
                _unitOfWork.Commit();

                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("QueueDataItem"));
                result.Success = true;

            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk eklenirken bir hata alındı.", e);
            }

            return result;
        }
        /// <summary>
        /// Kuyruk öğe listesinin verilerini siler.
        /// </summary>
        /// <param name="model">Kuyruk öğe listesi için gerekli bilgiler</param>
        /// <returns>Döndürmez</returns>

        public Result DeleteItems(QueueDataItemDeleteModel model)
        {
            Result result = new Result();
            Robot robot = new Robot();
            var user = _userRepository.GetAll().Where(x => x.Id == _workContext.CurrentUser.UserId).FirstOrDefault();
            if (model.ProcessingRobotId != 0)
            {
                // No Include is needed because only the robot's Id and Name are read.
                robot = _robotRepository.GetQueryable().Where(x => x.Id == model.ProcessingRobotId && !x.IsDeleted && x.IsActive).FirstOrDefault();
            }
            try
            {
                // "1;2" aralarında noktalı virgül olacak string bir array.
                string[] rows = model.RowNumbers.Split(';');

                // The queue is fetched again for each row number. Every matching item whose status
                // is not yet Deleted is marked, so a RowNumber shared by several items deletes
                // each of them.
                for (int i = 0; i < rows.Length; i++)
                {
                    // Matching compares RowNumber's text with the entry exactly, so in "1; 2" the
                    // entry " 2" matches no row.
                    List<QueueDataItem> queueItemList = _queueDataRepository.GetAll().Where(x => x.Name == model.QueueName && x.IsActive && !x.IsDeleted).FirstOrDefault().QueueDataItems.Where(x => x.Status != QueueDataStatus.Deleted && x.RowNumber.ToString() == rows[i]).ToList();

                    foreach (var queueItem in queueItemList)
                    {

                        queueItem.Status = QueueDataStatus.Deleted;
                        queueItem.IsDeleted = true;
                        queueItem.IsActive = false;
                        // The label is the Studio- user when no robot id is given, and the robot's
                        // Robot-{id}-{name} label otherwise.
                        queueItem.ProcessingRobot = model.ProcessingRobotId == 0 ? "Studio-" + user.UserName : "Robot-" + robot.Id.ToString() + "-" + robot.Name;
                        _queueDataItemRepository.Update(queueItem);
                        _unitOfWork.Commit();

                    }

                }

                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"),
                         CultureHelper.GetCurrentCultureResourceValueByName("QueueInformation"));
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Error("Kuyruk öğesi silinemedi!", e);
            }
            return result;
        }
        /// <summary>
        /// Kuyruk öğelerini filtreli listeler.
        /// </summary>
        /// <param name="queueName">Kuyruk ismi</param>
        /// <param name="status">Kuyruk öğesi statüsü</param>
        /// <param name="priority">Kuyruk önceliği</param>
        /// <returns>Kuyruk öğelerinin filtreli listesi döndürülür</returns>

        public Result<List<QueueDataItemListModel>> GetQueueItems(string queueName, string status, string priority)
        {
            Result<List<QueueDataItemListModel>> result = new Result<List<QueueDataItemListModel>>();

            try
            {
                // Status names are compared with each item's Status.ToString(), so they must match
                // the enum text exactly, including case.
                string[] statusList = status.Split(';');
                List<QueueDataItemListModel> queueDataItemList = new List<QueueDataItemListModel>();

                var queueData = _queueDataRepository.GetAll().Where(x => x.Name == queueName && !x.IsDeleted && x.IsActive).FirstOrDefault();

                // Each status name makes its own pass over the items, so a name repeated in status
                // adds the same items twice.
                foreach (var st in statusList)
                {
                    // The priority text "All" skips the priority filter. Any other text must equal
                    // Priority.ToString() of the items wanted.
                    if (priority == "All")
                    {
                        var data = queueData?.QueueDataItems.Where(x => x.Status.ToString() == st).Select(x => new QueueDataItemListModel
                        {
                            Id = x.Id,
                            QueueID = queueData.Id,
                            Column = queueData.ColumnName,
                            Row = x.ColumnValues,
                            RowNumber = x.RowNumber,
                            Priority = x.Priority,
                            Status = x.Status,
                        });
                        queueDataItemList.AddRange(data);
                    }
                    else
                    {
                        var data = queueData.QueueDataItems.Where(x => x.Status.ToString() == st && x.Priority.ToString() == priority).Select(x => new QueueDataItemListModel
                        {
                            Id = x.Id,
                            QueueID = queueData.Id,
                            Column = queueData.ColumnName,
                            Row = x.ColumnValues,
                            RowNumber = x.RowNumber,
                            Priority = x.Priority,
                            Status = x.Status,
                        });
                        queueDataItemList.AddRange(data);
                    }
                }
                // Rows are sorted by Priority, largest value first. Within one priority the order
                // stays as collected, by status list position and then collection order.
                result.Data = queueDataItemList.OrderByDescending(x => x.Priority).ToList();
                result.Message = "Kuyruk öğe verilerinin tümü başarıyla alındı";
                result.Success = true;
            }
            catch (Exception e)
            {
                _logManager.Fatal("Kuyruk verilerini alırken bir hata oluştu", e);
                result.Message = e.Message;
            }

            return result;
        }
        /// <summary>
        /// Kuyruk öğeleri var ise en üstteki listenin ilk veri getirir ve statüsünü Inprocess yapar.
        /// </summary>
        /// <param name="queueName">Kuyruk ismi</param>
        /// <returns>Kuyruk öğelerinde ilk getirilen qeueuItem getirilir.</returns>

        public Result<QueueDataItemListModel> GetTransactionItem(string queueName)
        {
            Result<QueueDataItemListModel> result = new Result<QueueDataItemListModel>();

            try
            {

                var queueData = _queueDataRepository.GetAll().Where(x => x.Name == queueName && x.IsActive && !x.IsDeleted).FirstOrDefault();
                // Only New items are candidates. The largest Priority value wins, and ties go to
                // the first item in collection order because the sort is stable.
                var queueDataItem = queueData.QueueDataItems.Where(x => x.Status == QueueDataStatus.New).OrderByDescending(x => x.Priority).FirstOrDefault();
                var data = new QueueDataItemListModel();
                if (queueDataItem != null)
                {
                    // The returned model is filled before the status change, so the caller sees
                    // New even though the stored item becomes Inprocess.
                    data = new QueueDataItemListModel
                    {
                        Id = queueDataItem.Id,
                        Column = queueData.ColumnName,
                        Row = queueDataItem.ColumnValues,
                        RowNumber = queueDataItem.RowNumber,
                        Priority = queueDataItem.Priority,
                        Status = queueDataItem.Status
                    };
                    // Committing Inprocess takes the item out of the New filter above, so a later
                    // call hands out a different item.
                    queueDataItem.Status = QueueDataStatus.Inprocess;
                    _queueDataItemRepository.Update(queueDataItem);
                    _unitOfWork.Commit();
                }
                else
                {
                    // An empty queue is still reported as a success, with Data null. Callers tell
                    // "nothing to do" apart by that null.
                    data = null;
                }
                result.Data = data;
                result.Message = "Kuyruk öğe bilgisi başarıyla alındı.";
                result.Success = true;
            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Fatal("Kuyruk öğe bilgisi alınamadı!!!", e);

            }
            return result;
        }
        /// <summary>
        /// Kuyruk öğe listesine toplu veri girişi yapar.
        /// </summary>
        /// <param name="itemModel">Kuyruk öğe listesi için gerekli bilgiler</param>
        /// <returns>Döndürmez</returns>
        public Result CollectionAddQueueItem(List<QueueDataItemListModel> itemModel)
        {
            Result result = new Result();
            // robotInfo carries over between iterations. Only items with a nonzero
            // ProcessingRobotId use it, and each of them sets it first.
            string robotInfo = "";
            // The queue is chosen by the first entry's QueueName, and every entry is added to it.
            var queueData = _queueDataRepository.GetAll().Where(x => x.Name == itemModel.FirstOrDefault().QueueName && !x.IsDeleted && x.IsActive).FirstOrDefault();
            if (queueData == null) return QueueDataNotFound();

            var user = _userRepository.GetAll().Where(x => x.Id == _workContext.CurrentUser.UserId).FirstOrDefault();

            int rowNumber = queueData.QueueDataItems == null || queueData.QueueDataItems.Count == 0 ? 0 : queueData.QueueDataItems.OrderByDescending(x => x.RowNumber).FirstOrDefault().RowNumber;
            rowNumber++;

            try
            {
                // The first entry's Column becomes the queue layout. Unlike AddDataItem, entries
                // here are not remapped to the layout, so each Row is stored as sent.
                if (queueData.ColumnName == null)
                {
                    queueData.ColumnName = itemModel.FirstOrDefault().Column; //kuyruğun kolon ismi boş olması demek sistemdeki kuyruklara değer ataması yapılmamış demektir
                    _queueDataRepository.Update(queueData);
                    _unitOfWork.Commit();
                }

                foreach (var item in itemModel)
                {
                    if (item.ProcessingRobotId != 0)
                    {
                        // Each robot entry runs its own robot query.
                        robotInfo = GetRobotInfo(item.ProcessingRobotId);
                    }
                
                    // Priority is always Low here, whatever Priority the entry carries. No
                    // RemainingItems recount follows.
                    var queueDataItem = new QueueDataItem
                    {
                        InsertedUserProfile = item.ProcessingRobotId != 0 ? robotInfo : "Studio-" + user.UserName,
                        ColumnValues = item.Row,
                        IsActive = true,
                        IsDeleted = false,
                        LastWorkEnd = null,
                        LastWorkStart = null,
                        Priority = Priority.Low,
                        Status = QueueDataStatus.New,
                        ProcessingRobot = item.ProcessingRobotId != 0 ? robotInfo : "Studio-" + user.UserName,
                        RowNumber = rowNumber,
                        Reference = item.Reference,
                        ErrorCount=0
                    };
                    queueData.QueueDataItems.Add(queueDataItem);
                    _unitOfWork.Commit();
                    rowNumber++;
                }
                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"),
                                                                                                 CultureHelper.GetCurrentCultureResourceValueByName("QueueDataItem"));
                result.Success = true;

            }
            catch (Exception e)
            {
                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk eklenirken bir hata alındı.", e);
            }
            return result;
        }

        /// <summary>
        /// Records the outcome of one item, found by queue name and RowNumber. All ids and numbers
        /// arrive as text and are parsed here, and a Fail status can trigger an automatic retry
        /// copy.
        /// </summary>
        public Result SetTransactionStatus(string queueName, string queueNameRowNumber, string status, string errorMessage, string processingRobotId)
        {
            Result result = new Result();
            Robot robot = new Robot();
            // This parse runs before the try, so text that is not an integer, such as "abc",
            // throws to the caller.
            if(int.Parse(processingRobotId)!=0)
            {
               // The robot is matched on its id's text, so the string must be written exactly as
               // Id.ToString() gives it: "7" matches, "07" does not.
               robot = _robotRepository.GetQueryable().Where(x => x.Id.ToString() == processingRobotId && !x.IsDeleted && x.IsActive).FirstOrDefault();

            }
            var queueData = _queueDataRepository.GetAll().Where(x => x.Name == queueName && !x.IsDeleted && x.IsActive).FirstOrDefault();
            if (queueData == null) return QueueDataNotFound();
            // The row text is parsed as a 16-bit integer for each item compared. Text such as
            // "40000" does not fit and throws before the try.
            var queueItem = queueData.QueueDataItems.Where(x => x.RowNumber == Int16.Parse(queueNameRowNumber)).FirstOrDefault();
            // Unlike the other user lookups, this one also requires the user to be active and not
            // deleted.
            var user = _userRepository.GetQueryable().Where(x => x.Id == _workContext.CurrentUser.UserId && !x.IsDeleted && x.IsActive).FirstOrDefault();
            try
            {
                // The status must name a QueueDataStatus member with exact case. A numeric string
                // also parses, but it never equals Fail.ToString(), so it skips both Fail branches
                // below.
                queueItem.Status = (QueueDataStatus)Enum.Parse(typeof(QueueDataStatus), status);
                // Only Fail keeps the caller's error text. Any other status clears ErrorMessage to
                // an empty string.
                queueItem.ErrorMessage = status == QueueDataStatus.Fail.ToString() ? errorMessage : "";
                queueItem.ProcessingRobot = int.Parse(processingRobotId) != 0 ? "Robot-" + robot.Id.ToString() + "-"+robot.Name : "Studio-" + user.UserName;
                _queueDataItemRepository.Update(queueItem);
                // The status is committed before any retry, so it stays saved even if the retry
                // insert below throws and the Result reports failure.
                _unitOfWork.Commit();
                result.Success = true;
                if (status == QueueDataStatus.Fail.ToString())
                {
                    #region AutoRetry
                    // A failed item is copied only while the queue has AutoRetry and the item's
                    // ErrorCount is below MaxAttemptNumber. With MaxAttemptNumber 3, the copies
                    // carry ErrorCount 1, 2 and 3, and the item with ErrorCount 3 gets none: four
                    // tries in all.
                    if (queueData.AutoRetry && queueItem.ErrorCount<queueData.MaxAttemptNumber)
                    {
                        // satır Numarası
                        int rowNumber = queueData.QueueDataItems == null || queueData.QueueDataItems.Count == 0 ? 0 : queueData.QueueDataItems.OrderByDescending(x => x.RowNumber).FirstOrDefault().RowNumber;
                        // The copy takes the next row after the highest one, and the failed item
                        // itself counts toward that highest row.
                        rowNumber++;

                        // The copy keeps the values, reference and priority, while the failed row
                        // stays in Fail as its own record. Without a robot, both labels hold the
                        // bare UserName with no Studio- prefix.
                        var queueDataItem = new QueueDataItem
                                                {
                                                    InsertedUser = int.Parse(processingRobotId) != 0 ? "Robot-" + robot.Id.ToString() + "-" + robot.Name : user.UserName,
                                                    ColumnValues = queueItem.ColumnValues,
                                                    IsActive = true,
                                                    IsDeleted = false,
                                                    LastWorkEnd = null,
                                                    LastWorkStart = null,
                                                    Priority = queueItem.Priority,
                                                    Status = QueueDataStatus.New,
                                                    ProcessingRobot = int.Parse(processingRobotId) != 0 ? "Robot-" + robot.Id.ToString() + "-" + robot.Name : user.UserName,
                                                    RowNumber = rowNumber,
                                                    Reference = queueItem.Reference,
                                                    ErrorCount = queueItem.ErrorCount + 1
                                                };
                        queueData.QueueDataItems.Add(queueDataItem);
                        _unitOfWork.Commit();

                        
                        // A message is set only when a retry copy is made. Other successful calls
                        // leave Message unset.
                        result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("CreateSuccess"),
                                                                                                   CultureHelper.GetCurrentCultureResourceValueByName("QueueDataItem"));
                        result.Success = true;
                    }
                    #endregion
                }
            }
            catch (Exception e)
            {
                // Only the in-memory item gets the exception message. No Commit follows here, so
                // the message is saved only if a later commit on the same unit of work picks it
                // up. An unknown row number leaves no item to mark.
                if (queueItem != null)
                {
                    queueItem.ErrorMessage = e.Message;
                    _queueDataItemRepository.Update(queueItem);
                }

                result.Success = false;
                result.Message = e.Message;
                _logManager.Error("Kuyruk eklenirken bir hata alındı.", e);
            }

            return result;
        }
        /// <summary>
        /// Verilen kuyruk tüm öğelerini siler
        /// </summary>
        /// <param name="queueId">Kuyruk Id bilgisi</param>
        /// <returns></returns>

        public Result DeleteAllQueueItem(int queueId)
        {
            Result result = new Result();

            try
            {
                // Items in Deleted or Fail status are left as they are. Every other item is
                // soft-deleted and set to Deleted.
                List<QueueDataItem> queueItemList = _queueDataRepository.GetAll().Where(x => x.Id == queueId
                                            && x.IsActive && !x.IsDeleted).FirstOrDefault().QueueDataItems.Where(y => y.Status != QueueDataStatus.Deleted
                                                                                                            && y.Status != QueueDataStatus.Fail).ToList();
                // The user is looked up once and stamps every item with the same Orchestrator-
                // label.
                var user = _userRepository.GetAll().Where(x => x.Id == _workContext.CurrentUser.UserId).FirstOrDefault();
                // Each item is committed on its own. The queue's RemainingItems is not recounted
                // here.
                foreach (var item in queueItemList)
                {
                    item.IsDeleted = true;
                    item.IsActive = false;
                    item.Status = QueueDataStatus.Deleted;
                    item.ProcessingRobot = "Orchestrator-" + user.UserName;
                    _queueDataItemRepository.Update(item);
                    _unitOfWork.Commit();
                }

                result.Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("DeleteSuccess"),
                        CultureHelper.GetCurrentCultureResourceValueByName("QueueInformation"));
                result.Success = true;

            }
            catch (Exception e)
            {
                result.Message = e.Message;
                _logManager.Error("Kuyruk öğeleri silinemedi!", e);
            }
            return result;
        }

        /// <summary>
        /// Builds the same Robot-{id}-{name} label that other methods assemble inline, for an
        /// active, non-deleted robot. For example, id 12 named Invoice gives "Robot-12-Invoice".
        /// </summary>
        public string GetRobotInfo (int id)
        {
            Robot robot = _robotRepository.GetQueryable().Where(x => x.Id == id && !x.IsDeleted && x.IsActive).FirstOrDefault();

            return "Robot-"+robot.Id.ToString()+"-"+robot.Name;
        }

        /// <summary>
        /// The failed result for a queue name that names no active queue.
        /// </summary>
        private static Result QueueDataNotFound()
        {
            // GetNotFound is a format string in the current culture, filled with the QueueData
            // resource text.
            return new Result
            {
                Success = false,
                Message = String.Format(CultureHelper.GetCurrentCultureResourceValueByName("GetNotFound"), CultureHelper.GetCurrentCultureResourceValueByName("QueueData"))
            };
        }

    }

}
