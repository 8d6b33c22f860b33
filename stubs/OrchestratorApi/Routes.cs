// Stands in for the orchestrator's web API: the route table, each route handing on to its Ghost.Service method.
using Ghost.Core.Enums;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Model.Common;
using Ghost.Model.Common.Message.Bip;
using Ghost.Model.Common.Notification;
using Ghost.Model.Common.Organization;
using Ghost.Model.Job;
using Ghost.Model.Licensing;
using Ghost.Model.Membership;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;
using Ghost.Model.Robotic.RobotScenarioTransaction;
using Ghost.Model.Security;
using Ghost.Model.Work;
using Ghost.Service.Cognitive;
using Ghost.Service.Common;
using Ghost.Service.Job;
using Ghost.Service.Licensing;
using Ghost.Service.Membership;
using Ghost.Service.Messaging;
using Ghost.Service.Robotic;
using Ghost.Service.Security;
using Ghost.Service.Work;
using Newtonsoft.Json;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;

namespace Ghost.OrchestratorApi
{
    /// <summary>
    /// "VERB path" (path below /api/, {x} for a path argument) to its handler. A route is anonymous
    /// when its client sends no token.
    /// </summary>
    public static class Routes
    {
        public class Route
        {
            public string[] Segments;
            public Func<ApiRequest, object> Handler;
            public bool Anonymous;
            public bool TenantFromQuery;
        }

        private static readonly Dictionary<string, List<Route>> Table = new Dictionary<string, List<Route>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Uploads, served files and the recorded Bip messages (appSetting FileFolder).
        /// </summary>
        private static readonly string FileFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["FileFolder"] ?? "Files");

        static Routes()
        {
            Add("POST security/get_token", r =>
            {
                var login = r.Json<ApiLoginModel>();
                return Program.AuthenticationService(r).SignIn(login.UserName, login.Password, false);
            }, anonymous: true, tenantFromQuery: true);
            Add("POST security/is_token_valid", r =>
            {
                var identity = Program.ReadToken(r.Query("Token"));
                return new Result<CustomIdentity> { Success = identity != null, Data = identity, Message = identity != null ? null : "Token geçersiz veya süresi dolmuş." };
            }, anonymous: true);

            Add("POST robot/create_robot_action", r => r.Resolve<IRobotService>().CreateRobotAction(r.Json<RobotActionCreateModel>()));
            Add("POST robot/handshake", r => r.Resolve<IRobotService>().Register(r.Json<HandshakeModel>()));
            Add("POST robot/update_last_runtime", r => r.Resolve<IRobotService>().UpdateLastRuntime(r.Json<HandshakeModel>()));
            Add("POST robot/update_product_key", r => r.Resolve<IRobotService>().UpdateProductKeyIfNull(r.Json<HandshakeModel>()));
            Add("GET robot/get_owner_list/{id}", r => r.Resolve<IRobotService>().GetOwnerList(int.Parse(r.Args[0])));
            Add("GET robot/check_tags_by_given_robot_ids/{robotId}/{targetId}", r => r.Resolve<IRobotService>().CheckTagsByGivenRobotIds(int.Parse(r.Args[0]), int.Parse(r.Args[1])));
            Add("GET robot/check_owners_by_given_robot_ids/{robotId}/{targetId}", r => r.Resolve<IRobotService>().CheckOwnersByGivenRobotIds(int.Parse(r.Args[0]), int.Parse(r.Args[1])));
            Add("GET robot/check_tags_by_given_user_and_robot_id/{userId}/{targetId}", r => r.Resolve<IRobotService>().CheckTagsByGivenUserAndRobotId(int.Parse(r.Args[0]), int.Parse(r.Args[1])));
            Add("GET robot/check_owners_by_given_user_and_robot_id/{userId}/{targetId}", r => r.Resolve<IRobotService>().CheckOwnersByGivenUserAndRobotId(int.Parse(r.Args[0]), int.Parse(r.Args[1])));
            Add("POST robot/get_robot_action_list", r => r.Resolve<IRobotService>().GetRobotActionListModel(r.Json<RobotActionsLogModel>()));
            Add("GET robot/get_windows_service_robot", r => r.Resolve<IRobotService>().GetWindowsServiceRobotList(r.Query("machineName")));

            Add("POST robotScenarioTransaction/create_robot_scenario_transaction", r => r.Resolve<IRobotScenarioTransactionService>().Create(r.Json<RobotScenarioTransactionCreateModel>()));
            Add("POST robotScenarioTransaction/update_robot_scenario_transaction", r => r.Resolve<IRobotScenarioTransactionService>().Update(r.Json<RobotScenarioTransactionUpdateModel>()));
            Add("POST robotScenarioTransaction/update_error_status", r => r.Resolve<IRobotScenarioTransactionService>().UpdateErrorStatus(r.Json<RobotScenarioTransactionManipulationModel>()));
            Add("POST robotScenarioTransaction/update_success_process_count", r => r.Resolve<IRobotScenarioTransactionService>().UpdateSuccessProcessCount(r.Json<RobotScenarioTransactionManipulationModel>()));
            Add("POST robotScenarioTransaction/get_success_process_count", r => r.Resolve<IRobotScenarioTransactionService>().GetSuccessProcessCount(r.Json<RobotScenarioTransactionManipulationModel>()));

            Add("GET scenario", r => r.Resolve<IScenarioService>().GetAll());
            Add("GET scenario/get_all_names", r => r.Resolve<IScenarioService>().GetScenarioNames());
            Add("GET scenario/get_scenario_by_name", r => r.Resolve<IScenarioService>().GetScenarioByName(r.Query("name")));
            Add("GET scenario/get_all_names_by_robot", r => r.Resolve<IScenarioService>().GetScenarioNamesByRobot(r.Int("robotId")));
            Add("POST scenario/create", r => r.Resolve<IScenarioService>().Create(r.Json<ScenarioCreateModel>()));
            Add("GET scenario/get_owner_list/{id}", r => r.Resolve<IScenarioService>().GetOwnerList(int.Parse(r.Args[0])));
            Add("GET method", r => r.Resolve<IMethodService>().GetAll());
            Add("GET method/get_method_by_name", r => r.Resolve<IMethodService>().GetMethodByName(r.Query("name")));
            Add("POST method/create", r => r.Resolve<IMethodService>().Create(r.Json<MethodCreateModel>()));
            Add("POST capture/upload_scenario_captures", r => Save(r, "Captures"));
            Add("POST capture/upload_method_captures", r => Save(r, "Captures"));

            Add("GET definition/get_definition_by_name", r => r.Resolve<IDefinitionService>().GetDefinitionByName(r.Query("name"), r.Int("robotId")));
            Add("POST definition/update_definition", r => r.Resolve<IDefinitionService>().Update(r.Json<DefinitionUpdateModel>(), r.Int("robotId")));
            Add("POST user_action/create_user_action", r => r.Resolve<IUserActionService>().Create(r.Json<UserActionCreateModel>()));
            Add("POST user_action/control_run_counter", r => r.Resolve<IUserActionService>().ControlRunTresholdCounter());
            Add("POST notification/create_notification", r => r.Resolve<INotificationService>().Create(r.Json<NotificationCreateUpdateModel>()));
            Add("GET notification/get_user_notifications", r => r.Resolve<INotificationService>().GetUserNotifications(r.Int("userID"), (NotificationStatusType)Enum.Parse(typeof(NotificationStatusType), r.Query("status"))));

            Add("GET queue_data/get_queue_data_info", r => r.Resolve<IQueueDataService>().GetQueueInfo(r.Query("name"), r.Query("columnName")));
            Add("GET queue_data/get_queue_info", r => r.Resolve<IQueueDataService>().GetQueue(r.Query("name")));
            Add("POST queue_data/create_queue_data_item", r => r.Resolve<IQueueDataItemService>().AddDataItem(r.Json<QueueDataItemCreateModel>()));
            Add("POST queue_data/delete_queue_data_item", r => r.Resolve<IQueueDataItemService>().DeleteItems(r.Json<QueueDataItemDeleteModel>()));
            Add("GET queue_data/get_queue_data_items", r => r.Resolve<IQueueDataItemService>().GetQueueItems(r.Query("queueName"), r.Query("status"), r.Query("priority")));
            Add("GET queue_data/get_transaction_item", r => r.Resolve<IQueueDataItemService>().GetTransactionItem(r.Query("queueName")));
            Add("POST queue_data/collection_add_queue_items", r => r.Resolve<IQueueDataItemService>().CollectionAddQueueItem(r.Json<List<QueueDataItemListModel>>()));
            Add("POST queue_data/set_transaction_status", r => r.Resolve<IQueueDataItemService>().SetTransactionStatus(r.Query("queueName"), r.Query("queueNameRowNumber"), r.Query("status"), r.Query("errorMessage"), r.Query("processingRobotId")));
            Add("POST queue_task/create_queue_task", r =>
            {
                var form = r.Form();
                return r.Resolve<IQueueTaskService>().Create(new QueueTaskCreateModel { Name = form["name"], Message = form["message"], RobotId = int.Parse(form["robotId"]) });
            }, anonymous: true);
            Add("POST queue_task/update_queue_task", r => r.Resolve<IQueueTaskService>().Update(r.Json<QueueTaskUpdateModel>()), anonymous: true);
            Add("POST queue_task/delete_queue_task", r => r.Resolve<IQueueTaskService>().Delete(r.Json<int>()), anonymous: true);
            Add("GET queue_task/get_queue_task", r => r.Resolve<IQueueTaskService>().Get(r.Int("robotId")), anonymous: true);
            Add("POST trigger/update_trigger", r => r.Resolve<ITriggerService>().UpdateByRobot(r.Json<TriggerRobotUpdateModel>()));
            Add("GET trigger/get_trigger", r => r.Resolve<ITriggerService>().GetTrigger(r.Int("triggerId")));
            Add("GET trigger/get_next_trigger", r => r.Resolve<ITriggerService>().GetNextTriggerForRobot(r.Int("robotId")));

            // Utility API: licences and organizations (no token), NLP, files.
            Add("GET license/is_registered", r => r.Resolve<ILicenseService>().IsRegistered(r.Query("computerId"), r.Query("product")), anonymous: true);
            Add("GET license/has_update", r => r.Resolve<ILicenseService>().HasUpdate(r.Query("computerId"), r.Query("product")), anonymous: true);
            Add("GET license/get_expired_date", r => r.Resolve<ILicenseService>().GetExpiredDate(r.Query("computerId"), r.Query("product")), anonymous: true);
            Add("GET license/get_license_type", r => r.Resolve<ILicenseService>().GetLicenseType(r.Query("computerId"), r.Query("product")), anonymous: true);
            Add("GET license/update_tenant", r => r.Resolve<ILicenseService>().UpdateTenant(r.Query("tenantName"), r.Query("computerId"), r.Query("product")), anonymous: true);
            Add("GET license/change_computerid", r => r.Resolve<ILicenseService>().ChangeComputerIdIfOld(r.Query("oldComputerId"), r.Query("newComputerId"), r.Query("product")), anonymous: true);
            Add("POST license/license_register", r => r.Resolve<ILicenseService>().Create(r.Json<LicenseCreateModel>()), anonymous: true);
            Add("POST license/update_license", r => r.Resolve<ILicenseService>().Update(r.Json<LicenseCreateModel>()), anonymous: true);
            Add("GET license/generate_license_key", r => Unavailable("Lisans anahtarı üretimi"), anonymous: true);
            Add("GET license/generate_license", r => Unavailable("Lisans üretimi"), anonymous: true);
            Add("GET license/validate_license", r => Unavailable("Lisans doğrulama"), anonymous: true);
            Add("GET organization/get_tenant_by_code", r => r.Resolve<IOrganizationService>().GetTenantByRegistrationCode(r.Query("registrationCode"), r.Query("emailAddress")), anonymous: true);
            Add("GET organization/get_tenants", r => r.Resolve<IOrganizationService>().GetTenants(), anonymous: true);
            Add("POST organization/tenant_insert", r => r.Resolve<IOrganizationService>().Insert(r.Json<OrganizationCreateModel>()), anonymous: true);
            Add("GET organization/tenant_login_control", r => r.Resolve<IOrganizationService>().TenantLoginControl(r.Query("tenantName")), anonymous: true);
            Add("GET organization/tenant_register_control", r => r.Resolve<IOrganizationService>().TenantRegisterControl(r.Query("tenantName")), anonymous: true);
            Add("GET organization/tenant_register_verified", r => r.Resolve<IOrganizationService>().TenantRegistrationVerified(r.Query("tenantName")), anonymous: true);
            Add("GET organization/tenant_validation", r => r.Resolve<IOrganizationService>().TenantValidation(Guid.Parse(r.Query("registrationCode"))), anonymous: true);
            Add("POST cognitive/tokenize", r => r.Resolve<INLPService>().Tokenize(r.Json<List<string>>()));
            Add("POST cognitive/normalize", r => r.Resolve<INLPService>().Normalize(r.Json<List<string>>()));
            Add("POST cognitive/lemma", r => r.Resolve<INLPService>().Lemma(r.Json<List<string>>()));
            Add("POST cognitive/morphology", r => r.Resolve<INLPService>().Morphology(r.Json<List<string>>()));
            Add("POST cognitive/langId", r => r.Resolve<INLPService>().LangId(r.Query("model")));
            Add("POST cognitive/object_detection", r => Unavailable("Nesne tanıma"));
            Add("POST file/upload_files", r => Save(r, "Documents"));
            Add("POST file/delete_files", r =>
            {
                // The files of the folder named by pathApiFolder (Documents when none is given).
                var folder = r.Parts().Where(p => p.Name == "pathApiFolder").Select(p => FileName(System.Text.Encoding.UTF8.GetString(p.Content).TrimEnd('/'))).FirstOrDefault() ?? "Documents";
                foreach (var part in r.Parts().Where(p => p.FileName != null))
                    File.Delete(Path.Combine(FileFolder, folder, FileName(part.FileName)));
                return new Result { Success = true, Message = "Dosya(lar) silindi." };
            });
            Add("GET file/convert_pdf_to_excel", r => PdfToExcel(r.Query("pdfFileName"), r.Query("excelFileName"), r.Int("startPage"), r.Int("endPage")));
            Add("GET Captures/{name}", r => Serve("Captures", r.Args[0]), anonymous: true);
            Add("GET Documents/{name}", r => Serve("Documents", r.Args[0]), anonymous: true);

            // Bip: the message history comes from the service; the two Bip API URLs record what they get.
            Add("GET v" + Assets.DefaultApiVersion + "/message/get_messages_by_phonenumber", r => r.Resolve<IBipMessagingService>().GetMessagessByPhoneNumber(r.Query("phoneNumber"), r.Query("serviceID"), r.Query("orderColumn"), bool.Parse(r.Query("orderBy"))));
            Add("POST " + new Uri(Assets.BipSendMessageUrl).AbsolutePath.Trim('/'), r =>
            {
                var message = r.Json<BipSendMessageModel>();
                long txnid = message.Txnid != 0 ? message.Txnid : DateTime.Now.Ticks;
                Record("Bip", txnid + ".json", r.Text);
                return new BipSendMessageResponseModel { Txnid = txnid, Resultcode = 0 };
            }, anonymous: true);
            Add("POST " + new Uri(Assets.BipFtsUploadFileUrl).AbsolutePath.Trim('/'), r =>
            {
                var parts = r.Parts();
                var data = JsonConvert.DeserializeObject<BipUploadFileRequestModel.FileData>(System.Text.Encoding.UTF8.GetString(parts.Single(p => p.Name == "data").Content));
                var file = parts.Single(p => p.Name == "file");
                Record("Bip", data.Txnid + ".json", JsonConvert.SerializeObject(data));
                Record("Documents", FileName(file.FileName), file.Content);
                return new BipUploadFileResponseModel { Txnid = data.Txnid, FileName = FileName(file.FileName), Url = "Documents/" + FileName(file.FileName), Status = 0 };
            }, anonymous: true);
        }

        private static void Add(string route, Func<ApiRequest, object> handler, bool anonymous = false, bool tenantFromQuery = false)
        {
            string[] verbAndPath = route.Split(' ');
            if (!Table.TryGetValue(verbAndPath[0], out var routes))
                Table[verbAndPath[0]] = routes = new List<Route>();
            routes.Add(new Route { Segments = verbAndPath[1].Split('/'), Handler = handler, Anonymous = anonymous, TenantFromQuery = tenantFromQuery });
        }

        /// <summary>
        /// The route of the verb whose segments match the path; args gets the {placeholder} values.
        /// </summary>
        public static Route Find(string verb, string path, out string[] args)
        {
            string[] segments = path.Split('/');
            args = null;
            if (!Table.TryGetValue(verb, out var routes))
                return null;
            foreach (var route in routes)
            {
                if (route.Segments.Length == segments.Length
                    && route.Segments.Select((s, i) => s.StartsWith("{") || string.Equals(s, segments[i], StringComparison.OrdinalIgnoreCase)).All(m => m))
                {
                    args = segments.Where((s, i) => route.Segments[i].StartsWith("{")).Select(Uri.UnescapeDataString).ToArray();
                    return route;
                }
            }
            return null;
        }

        private static Result Unavailable(string what)
        {
            return new Result { Success = false, Message = what + " bu API'de bulunmuyor." };
        }

        /// <summary>
        /// Keeps the uploaded file parts in the folder under their file names.
        /// </summary>
        private static Result Save(ApiRequest request, string folder)
        {
            var files = request.Parts().Where(p => p.FileName != null).ToList();
            foreach (var file in files)
                Record(folder, FileName(file.FileName), file.Content);
            return new Result { Success = true, Message = files.Count + " dosya yüklendi." };
        }

        /// <summary>
        /// Writes the pages startPage..endPage of an uploaded PDF into a worksheet each: a row for
        /// each line of words on one baseline, a new cell where the gap before a word is wider than
        /// its font size, so a table keeps its columns. The workbook is kept as an upload under
        /// excelFileName.
        /// </summary>
        private static Result PdfToExcel(string pdfFileName, string excelFileName, int startPage, int endPage)
        {
            string pdf = Path.Combine(FileFolder, "Documents", FileName(pdfFileName));
            if (!File.Exists(pdf))
                return new Result { Success = false, Message = FileName(pdfFileName) + " dosyası bulunamadı." };
            using (var document = PdfDocument.Open(pdf))
            using (var package = new ExcelPackage())
            {
                if (startPage < 1 || endPage < startPage || endPage > document.NumberOfPages)
                    return new Result { Success = false, Message = startPage + "-" + endPage + " sayfaları belgede yok (" + document.NumberOfPages + " sayfa)." };
                for (int number = startPage; number <= endPage; number++)
                {
                    var sheet = package.Workbook.Worksheets.Add("Sayfa " + number);
                    int row = 0;
                    foreach (var line in document.GetPage(number).GetWords().GroupBy(w => Math.Round(w.Letters[0].StartBaseLine.Y)).OrderByDescending(l => l.Key))
                    {
                        var cells = new List<string>();
                        double right = double.NegativeInfinity;
                        foreach (var word in line.OrderBy(w => w.BoundingBox.Left))
                        {
                            if (word.BoundingBox.Left - right > word.Letters[0].PointSize)
                                cells.Add(word.Text);
                            else
                                cells[cells.Count - 1] += " " + word.Text;
                            right = word.BoundingBox.Right;
                        }
                        row++;
                        for (int column = 0; column < cells.Count; column++)
                            sheet.Cells[row, column + 1].Value = cells[column];
                    }
                }
                Record("Documents", FileName(excelFileName), package.GetAsByteArray());
            }
            return new Result { Success = true, Message = FileName(excelFileName) + " oluşturuldu." };
        }

        private static object Serve(string folder, string name)
        {
            string file = Path.Combine(FileFolder, folder, FileName(name));
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        private static void Record(string folder, string name, object content)
        {
            Directory.CreateDirectory(Path.Combine(FileFolder, folder));
            string file = Path.Combine(FileFolder, folder, name);
            if (content is byte[] bytes)
                File.WriteAllBytes(file, bytes);
            else
                File.WriteAllText(file, (string)content);
        }

        /// <summary>
        /// The last part of a Windows or Unix path, so nothing is written outside the folder.
        /// </summary>
        private static string FileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }
    }
}
