using System.Collections.Generic;
using Ghost.Core.Attributes;
using Ghost.Core.Types;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;

#pragma warning disable CS1591
namespace Ghost.Service.Api.Robotic
{
    public interface IFileClient
    {
        Result UploadFiles(List<string> fileNames);
        /// <summary>
        /// Each path is a local destination; its file name is fetched from the API folder,
        /// "Documents/" by default.
        /// </summary>
        Result DownloadFiles(List<string> fileNames, string pathApiFolder = "Documents/");
        Result DeleteFiles(List<string> fileNames, string pathApiFolder = "Documents/");
        /// <summary>
        /// The page range is given by startPage and endPage.
        /// </summary>
        Result ConvertPdfToExcel(string pdfFileName, string excelFileName, int startPage, int endPage);
    }
}
