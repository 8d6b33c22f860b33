/*
 * Declares the method calls: listing all methods, creating one, reading a method by name as a
 * string, uploading capture models, and downloading captures by file name.
 */
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Flow;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Method;
using Ghost.Model.Robotic.Robot;
using System.Collections.Generic;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface IMethodClient
    {
        Result<List<MethodListModel>> GetAll();
        Result Create(MethodCreateModel model);
        Result<string> GetMethodByName(string name);
        Result UploadMethodCaptures(List<MethodCaptureModel> model);
        /// <summary>
        /// Uploads take capture models, while downloads take only file names.
        /// </summary>
        Result DownloadMethodCaptures(List<string> fileNames);
    }
}
