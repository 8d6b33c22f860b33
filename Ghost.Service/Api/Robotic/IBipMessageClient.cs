/*
 * Declares the Bip message calls. Sending a message and uploading a file each take a username and
 * password beside the model. Listing messages takes a phone number and a service id.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Common.Message;
using Ghost.Model.Common.Message.Bip;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface IBipMessageClient
    {
        Result SendMessage(BipSendMessageModel model, string username, string password);
        /// <summary>
        /// orderColumn and the bool orderBy are passed through with the phone number and serviceID
        /// filters.
        /// </summary>
        Result<List<MessageListModel>> GetGetMessagesByPhoneNumber(string phoneNumber, string serviceID, string orderColumn, bool orderBy);
        Result<BipUploadFileResponseModel> UploadFile(BipUploadFileRequestModel model, string username, string password);
    }
}
