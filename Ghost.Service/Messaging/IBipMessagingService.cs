/*
 * Declares the Bip messaging service. It stores a callback message for a service id, reads
 * messages for a phone number with ordering, and reads all messages.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common.Message;
using Ghost.Model.Common.Message.Bip;
using System.Collections.Generic;

namespace Ghost.Service.Messaging
{
    public interface IBipMessagingService
    {
        /// <summary>
        /// The serviceID is passed beside the callback model rather than inside it.
        /// </summary>
        Result Create(BipMessageCallbackModel model, string serviceID);
        Result<List<MessageListModel>> GetMessagessByPhoneNumber(string phoneNumber, string serviceID, string orderColumn, bool orderBy);
        Result<List<MessageListModel>> GetAll();
    }
}
