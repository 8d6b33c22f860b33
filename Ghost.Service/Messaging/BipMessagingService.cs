/*
 * Stores and lists messages that arrive through a Bip callback. GetBipMessage turns raw JSON into
 * a callback model, Create maps that model onto a message entity with the content encrypted and
 * commits it through the unit of work, and the two list methods read active entities back and
 * decrypt the content into list models. Create and both list methods catch exceptions and report
 * them through Result and the log manager instead of throwing. Stored content is readable only
 * through the same ICryptography's Decrypt.
 */
using Ghost.Core.Caching;
using Ghost.Core.Data;
using Ghost.Core.Helpers;
using Ghost.Core.Types;
using Ghost.Entity.Messaging;
using Ghost.Model.Common.Message.Bip;
using Ghost.Model.Common.Message;
using Ghost.Repository.Infrastructure;
using Ghost.Repository.Membership;
using Ghost.Service.Membership;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Ghost.Core.Logging;
using Ghost.Core.Security;

namespace Ghost.Service.Messaging
{
    public class BipMessagingService : IBipMessagingService
    {
        private readonly IMessageRepository _messageRepository;
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogManager _logManager;
        private readonly ICryptography _cryptography;

        public BipMessagingService(IMessageRepository messageRepository, IUnitOfWork unitOfWork, ILogManager logManager, ICryptography cryptography)
        {
            _unitOfWork = unitOfWork;
            _messageRepository = messageRepository;
            _logManager = logManager;
            _cryptography = cryptography;
        }

        /// <summary>
        /// Malformed JSON throws out of this method because nothing catches it; "null" content
        /// yields Success true with null Data.
        /// </summary>
        public Result<BipMessageCallbackModel> GetBipMessage(string content)
        {
            // Data is whatever Json.NET produces, so properties missing from the JSON keep their
            // defaults, and Message is the same fixed text in every case.
            return new Result<BipMessageCallbackModel> { Data = JsonConvert.DeserializeObject<BipMessageCallbackModel>(content), Message = "Başarılı", Success = true };
        }

        /// <summary>
        /// serviceID is stored exactly as given, and GetMessagessByPhoneNumber later matches it
        /// with exact string equality.
        /// </summary>
        public Result Create(BipMessageCallbackModel model, string serviceID)
        {
            Result r = new Result();
            try
            {
                Message message = new Message
                {
                    ApplicationName = "Bip"
                };
                // IsDeleted false together with IsActive true below is what
                // GetMessagessByPhoneNumber requires; GetAll checks only IsActive.
                message.IsDeleted = false;
                // Content is stored encrypted, and the list methods decrypt it on the way out.
                message.MessageContent = _cryptography.Encrypt(model.Content);
                // A content type of "Buzz" is saved but never returned by
                // GetMessagessByPhoneNumber.
                message.MessageContentType = model.Ctype;
                // The phone lookup compares this sender string exactly, so the same number written
                // in two formats counts as two numbers.
                message.PhoneNumber = model.Sender;
                message.SendTime = model.Sendtime;
                message.Type = model.Type;
                message.Username = model.Nickname;
                message.MessageID = model.Msgid;
                message.IsActive=true;
                message.ServiceID = serviceID;

                _messageRepository.Add(message);
                // Commit runs after Add; an exception from either one lands in the catch, so the
                // caller gets Success false with the exception text instead of an exception.
                _unitOfWork.Commit();

                r.Success = true;
            }
            catch (Exception ex)
            {
                r.Success = false;
                r.Message = ex.Message;
                _logManager.Error("Tanım eklenirken bir hata alındı.", ex);
            }
            return r;
        }

        public Result<List<MessageListModel>> GetAll()
        {
            Result<List<MessageListModel>> r = new Result<List<MessageListModel>>();
            try
            {
                // GetAll loads every message, so the filter and Decrypt run in memory.
                IEnumerable<MessageListModel> data = _messageRepository.GetAll()
                    .Where(p => p.IsActive).Select(p => new MessageListModel()
                {
                    Id = p.Id,
                    ApplicationName = p.ApplicationName,
                    MessageContent = _cryptography.Decrypt(p.MessageContent),
                    MessageContentType = p.MessageContentType,
                    MessageID = p.MessageID,
                    PhoneNumber = p.PhoneNumber,
                    SendTime = p.SendTime,
                    ServiceID = p.ServiceID,
                    Type = p.Type,
                    Username = p.Username,
                    IsActive = p.IsActive
                });

                // ToList forces the deferred Select, so every Decrypt runs here inside the try;
                // one row that fails to decrypt fails the whole call.
                r.Data = data.ToList();
                r.Message = "Mesajların tümü başarıyla alındı.";
                r.Success = true;
            }
            catch (Exception ex)
            {
                // Failures leave Success at its default and are logged as Fatal rather than Error.
                _logManager.Fatal("Mesajların tümü alınırken bir hata oluştu!", ex);
                // Data is not assigned on failure.
                r.Message = ex.Message;
            }

            return r;
        }

        public Result<List<MessageListModel>> GetMessagessByPhoneNumber(string phoneNumber, string serviceID, string orderColumn, bool orderBy)
        {
            var r = new Result<List<MessageListModel>>();
            try
            {
                // ToList loads all of the phone number's active rows into memory; the service and
                // Buzz filters then run in memory.
                var query = _messageRepository.GetQueryable().Where(p => p.IsDeleted.Equals(false) && p.IsActive.Equals(true)).Where(p => p.PhoneNumber.Equals(phoneNumber)).ToList().Where(p => p.ServiceID.Equals(serviceID) && p.MessageContentType!="Buzz");

                // orderColumn must be an exact public property name on the entity, otherwise
                // GetProperty returns null and ordering throws; orderBy true means ascending.
                if (!string.IsNullOrEmpty(orderColumn))
                    query = orderBy ? query.OrderBy(x => x.GetType().GetProperty(orderColumn).GetValue(x, null)) : query.OrderByDescending(x => x.GetType().GetProperty(orderColumn).GetValue(x, null));
                else
                    query = query.OrderByDescending(p => p.InsertedDate);


                // Ordering and this projection are deferred until ToList, so an unknown
                // orderColumn or a failed Decrypt surfaces here and is caught below. For example,
                // orderColumn "SendTime" with orderBy true sorts by SendTime read through
                // reflection, oldest first; an empty orderColumn lists the newest InsertedDate
                // first.
                r.Data = query.Select(message => new MessageListModel()
                {
                    Id = message.Id,
                    ApplicationName = message.ApplicationName,
                    MessageContent = _cryptography.Decrypt(message.MessageContent),
                    MessageContentType = message.MessageContentType,
                    MessageID = message.MessageID,
                    PhoneNumber = message.PhoneNumber,
                    SendTime = message.SendTime,
                    ServiceID = message.ServiceID,
                    Type = message.Type,
                    Username = message.Username,
                    IsActive = message.IsActive
                }).ToList();

                r.Message = "Mesajlar başarıyla getirildi.";
                r.Success = true;

            }
            catch (Exception ex)
            {
                r.Success = false;
                r.Message = ex.Message;
                _logManager.Error("Mesajlar bulunurken bir hata alındı.", ex);
            }
            return r;
        }

    }
}
