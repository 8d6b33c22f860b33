/*
 * Tests each API client against the in-process API that ApiFixture starts. Rows are seeded
 * straight into the tenant database through _fixture.Add or a service scope, and a client scope
 * comes from SignIn, so the calls go over HTTP with a real token and identity. Results are checked
 * either in the client's answer or by reading back through a service or the downloaded file. All
 * tests in the "Api" collection share one fixture and so one tenant database, which is why each
 * test seeds rows under its own names and filters by the Ids it created.
 */
using Autofac;
using Ghost.Core;
using Ghost.Core.Data;
using Ghost.Core.Enums;
using Ghost.Core.Security;
using Ghost.Core.Types;
using Ghost.Entity.Common;
using Ghost.Entity.Job;
using Ghost.Entity.Robotic;
using Ghost.Entity.Work;
using Ghost.IoC;
using Ghost.Model.Common;
using Ghost.Model.Common.Message.Bip;
using Ghost.Model.Common.Notification;
using Ghost.Model.Common.Organization;
using Ghost.Model.Licensing;
using Ghost.Model.Membership;
using Ghost.Model.Robotic;
using Ghost.Model.Robotic.Robot;
using Ghost.Model.Robotic.RobotScenarioTransaction;
using Ghost.Model.Robotic.Scenario;
using Ghost.Model.Work;
using Ghost.Service.Api.Common;
using Ghost.Service.Api.License;
using Ghost.Service.Api.Membership;
using Ghost.Service.Api.Message;
using Ghost.Service.Api.Organization;
using Ghost.Service.Api.Robotic;
using Ghost.Service.Api.Work;
using Ghost.Service.Messaging;
using Ghost.Service.Robotic;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Ghost.Tests.Api
{
    /// <summary>
    /// Each client group against the API stand-in: the request goes over HTTP, the stand-in hands
    /// it to the service, and the value checked is the one the service answered.
    /// </summary>
    [Collection("Api")]
    public class ClientTests
    {
        /// <summary>
        /// Shared by every test in the collection, so rows one test adds stay visible to the
        /// others.
        /// </summary>
        private readonly ApiFixture _fixture;

        public ClientTests(ApiFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void RobotAction_AddedByBothClients_IsInTheRobotsActionReport()
        {
            // Saved before any client call so that robot.Id is already set when Add returns and
            // can be sent in the requests.
            var robot = _fixture.Add(new Robot { Name = "Logger", IsActive = true });
            using (var scope = _fixture.SignIn("robot"))
            {
                // The same kind of action is sent through two different clients, and the report
                // below must hold both of them.
                Assert.True(scope.Resolve<IRobotClient>().AddAction(new RobotActionCreateModel { RobotId = robot.Id, Type = "Complete", Title = "Client run", Description = "a" }).Success);
                Assert.True(scope.Resolve<IRobotActionClient>().Create(new RobotActionCreateModel { RobotId = robot.Id, Type = "Error", Title = "Client error", Description = "b" }).Success);
                // RobotId -1 matches no saved robot, so the API must report failure rather than
                // store an orphan action.
                Assert.False(scope.Resolve<IRobotActionClient>().Create(new RobotActionCreateModel { RobotId = -1, Type = "Error", Title = "No robot" }).Success);
            }
            using (var scope = _fixture.BeginScope())
            {
                // A window of one hour either side of now covers the actions just written, and
                // filtering by robot.Id keeps out actions that other tests wrote.
                var actions = scope.Resolve<IRobotService>().CreateReport(DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1), robot.Id).Data;
                // Sorted before comparing because the test does not rely on the report's order;
                // "Client error" sorts before "Client run".
                Assert.Equal(new[] { "Client error", "Client run" }, actions.Select(a => a.Title).OrderBy(t => t));
            }
        }

        [Fact]
        public void Security_TokenTellsTheIdentity()
        {
            // A plain scope with no SignIn, because asking for a token needs no current user.
            using (var scope = AutofacBootstrapper.BeginScope(_fixture.TenantName))
            {
                var securityClient = scope.Resolve<ISecurityClient>();
                var identity = securityClient.IsTokenValid(securityClient.GetToken("robot", ApiFixture.Password).Data).Data;
                // The role must be exactly the one "Robot" role the fixture gave this user; Single
                // throws if the token carries more or none.
                Assert.Equal(("robot", _fixture.TenantName, "Robot"), (identity.Name, identity.TenantName, identity.Roles.Single()));
            }
        }

        [Fact]
        public void ScenarioAndMethod_PublishedByTheUser_AreReadBackByName()
        {
            using (var scope = _fixture.SignIn("robot"))
            {
                var scenarioClient = scope.Resolve<IScenarioClient>();
                // Create answers with a message text, and the test checks that text rather than a
                // flag.
                Assert.Equal("New scenario published!", scenarioClient.Create(new ScenarioCreateModel { Name = "Invoices", Content = "<flow/>", IsLocalScenario = true }).Message);
                // Reading back by name gives the stored Content, not the whole scenario.
                Assert.Equal("<flow/>", scenarioClient.GetScenarioByName("Invoices").Data);
                var methodClient = scope.Resolve<IMethodClient>();
                Assert.True(methodClient.Create(new MethodCreateModel { Name = "Login", Content = "<method/>", IsNewMethod = true }).Success);
                Assert.Equal("<method/>", methodClient.GetMethodByName("Login").Data);
            }
        }

        [Fact]
        public void Definition_EncryptedValue_ComesBackDecrypted()
        {
            // The value is encrypted with the container's own ICryptography, so the API can
            // decrypt it with the same one before answering.
            _fixture.Add(new Definition { Name = "ErpPassword", Value = AutofacBootstrapper.Resolve<ICryptography>().Encrypt("s3cret"), IsEncrypted = true, IsActive = true });
            using (var scope = _fixture.SignIn("admin"))
            {
                // The client must receive the plain value, so decryption happens on the API side.
                Assert.Equal("s3cret", scope.Resolve<IDefinitionClient>().GetDefinitionByName("ErpPassword").Data.Value);
            }
        }

        [Fact]
        public void Definition_NotFoundOrNotUpdated_IsAFailure()
        {
            using (var scope = _fixture.SignIn("admin"))
            {
                var definitionClient = scope.Resolve<IDefinitionClient>();
                Assert.False(definitionClient.GetDefinitionByName("NoSuchDefinition").Success);
                // Id -1 matches no row, so the update must fail rather than succeed silently.
                Assert.False(definitionClient.UpdateDefinition(new DefinitionUpdateModel { Id = -1, Name = "NoSuchDefinition", Value = "x" }).Success);
            }
        }

        [Fact]
        public void RunRecord_CountsTheSuccessfulItemsOfTheRun()
        {
            // The scenario is nested in the robot's Scenarios, so one Add saves both and fills in
            // the scenario's Id as well.
            var robot = _fixture.Add(new Robot { Name = "Runner", IsActive = true, Scenarios = { new Scenario { Name = "Payroll", IsActive = true } } });
            int scenarioId = robot.Scenarios.Single().Id;
            using (var scope = _fixture.SignIn("robot"))
            {
                var runs = scope.Resolve<IRobotScenarioTransactionClient>();
                // Create answers with the new run's Id, which identifies the run in both calls
                // below.
                int runId = runs.Create(new RobotScenarioTransactionCreateModel { RobotId = robot.Id, ScenarioId = scenarioId }).Data;
                Assert.True(runs.UpdateSuccessProcessCount(robot.Id, scenarioId, runId).Success);
                // One update after Create gives a count of 1, so a new run starts at zero and each
                // update adds one.
                Assert.Equal(1, runs.GetSuccessProcessCount(robot.Id, scenarioId, runId).Data);
            }
        }

        [Fact]
        public void QueueAndTask_ItemsAndTasksComeBackAsTables()
        {
            var robot = _fixture.Add(new Robot { Name = "Mailer", IsActive = true });
            _fixture.Add(new QueueData { Name = "Bills", IsActive = true });
            using (var scope = _fixture.SignIn("admin"))
            {
                var queueClient = scope.Resolve<IQueueDataClient>();
                // Column names and values are split on ';' and paired by position: No=7,
                // Amount=120.
                Assert.True(queueClient.AddDataItem(new QueueDataItemCreateModel { QueueName = "Bills", ColumnName = "No;Amount", ColumnValues = "7;120" }).Success);
                // Cells come back as text, so "120" is compared as a string.
                Assert.Equal("120", queueClient.GetQueueItems("Bills", "New", "All").Data.Rows[0]["Amount"]);
                var taskClient = scope.Resolve<IQueueTaskClient>();
                Assert.True(taskClient.Create("Mail", "to:ali;subject:hi", robot.Id).Success);
                // The task message "to:ali;subject:hi" comes back as one Key/Value row per pair,
                // and the DataTable filter picks the row whose Key is "to".
                Assert.Equal("ali", taskClient.Get(robot.Id).Data.Select("Key = 'to'").Single()["Value"]);
            }
        }

        [Fact]
        public void QueueAndTask_EmptyQueueGivesItsColumns_TaskMessageMayEndInASeparator()
        {
            var robot = _fixture.Add(new Robot { Name = "Idle", IsActive = true });
            _fixture.Add(new QueueData { Name = "Empty", ColumnName = "No;Amount", IsActive = true });
            using (var scope = _fixture.SignIn("admin"))
            {
                var queueClient = scope.Resolve<IQueueDataClient>();
                // The queue's own columns come first, in the order stored in ColumnName, followed
                // by the four columns the API adds.
                var columns = new[] { "No", "Amount", "ID", "RowNumber", "Priority", "Status" };
                Assert.Equal(columns, queueClient.GetQueueItems("Empty", "New", "All").Data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                // An empty queue still yields a table with the full column set from both calls,
                // not a null or column-less table.
                Assert.Equal(columns, queueClient.GetTransactionItem("Empty").Data.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                var taskClient = scope.Resolve<IQueueTaskClient>();
                Assert.True(taskClient.Create("Mail", "to:ali;", robot.Id).Success);
                // The rows Id, RobotId and Status come before the message's keys, and the trailing
                // ';' in "to:ali;" adds no empty key.
                Assert.Equal(new object[] { "Id", "RobotId", "Status", "to" }, taskClient.Get(robot.Id).Data.Rows.Cast<DataRow>().Select(r => r["Key"]));
            }
        }

        [Fact]
        public void Trigger_NextTriggerOfTheRobot()
        {
            // The scenario and the robot are created together with the trigger; TriggerTime lies
            // one hour ahead, so the trigger is still upcoming.
            var trigger = _fixture.Add(new Trigger { Name = "Nightly", Cron = "0 2 * * *", TriggerTime = DateTime.Now.AddHours(1), IsActive = true, Scenario = new Scenario { Name = "Night run" }, Robots = { new Robot { Name = "Night robot", IsActive = true } } });
            using (var scope = _fixture.SignIn("robot"))
            {
                Assert.Equal("Nightly", scope.Resolve<ITriggerClient>().GetNext(trigger.Robots.Single().Id).Data.Name);
            }
        }

        [Fact]
        public void UserActionAndNotification_AreStoredForTheUser()
        {
            var robot = _fixture.Add(new Robot { Name = "Notifier", IsActive = true });
            using (var scope = _fixture.SignIn("admin"))
            {
                // SignIn has set CurrentUser, so this is the admin's own Id, and both records are
                // made for that user.
                int userId = scope.Resolve<IWorkContext>().CurrentUser.UserId;
                Assert.True(scope.Resolve<IUserActionClient>().Create(new UserActionCreateModel { UserId = userId, ActivityType = "Run Scenario", ActivityTitle = "Run" }).Result.Success);
                var notificationClient = scope.Resolve<INotificationClient>();
                Assert.True(notificationClient.CreateNotification(new NotificationCreateUpdateModel { Title = "Robot durdu", Description = "Notifier durdu", UserId = userId, RobotId = robot.Id }).Success);
                // Only notifications with the NewNotification status are asked for; the one just
                // created must be the only one.
                Assert.Equal("Notifier durdu", notificationClient.GetUserNotifications(userId, NotificationStatusType.NewNotification).Data.Single().Description);
            }
        }

        [Fact]
        public void LicenseAndOrganization_RegisteredAndReadBack()
        {
            // A fresh computer Id and registration code on each run keep these rows from matching
            // ones left by earlier runs.
            string computerId = Guid.NewGuid().ToString("N");
            var code = Guid.NewGuid();
            // License and organization calls are made without signing in.
            using (var scope = AutofacBootstrapper.BeginScope(_fixture.TenantName))
            {
                var licenseClient = scope.Resolve<ILicenseClient>();
                Assert.True(licenseClient.RegisterLicense(new LicenseCreateModel { ComputerId = computerId, Product = "Studio", LicenseType = LicenseType.Trial, ExpiredDate = new DateTime(2030, 1, 2), PrivateKey = "private", PublickKey = "public", LicenseKey = "key" }).Success);
                // The expiry date is read back by computer Id and product, the same pair it was
                // registered under.
                Assert.Equal(new DateTime(2030, 1, 2), licenseClient.GetExpiredDate(computerId, "Studio").Data);
                var organizationClient = scope.Resolve<IOrganizationClient>();
                Assert.Equal("Organizasyon kayıt işlemi başarılı!", organizationClient.Insert(new OrganizationCreateModel { Name = "Acme " + code, Email = "it@acme.test", Password = "Acme.123", RegistrationCode = code }).Message);
                // The registration code sent with Insert is the one that now passes tenant
                // validation.
                Assert.True(organizationClient.TenantValidation(code).Success);
            }
        }

        [Fact]
        public void FilesAndCaptures_UploadedAndDownloadedAgain()
        {
            // A unique temporary folder keeps concurrent or repeated runs from sharing files.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(folder, "report.txt"), "Rapor 1");
            using (var scope = _fixture.SignIn("robot"))
            {
                var fileClient = scope.Resolve<IFileClient>();
                Assert.True(fileClient.UploadFiles(new List<string> { Path.Combine(folder, "report.txt") }).Success);
                string copy = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "copy")).FullName, "report.txt");
                // The copy goes to another folder under the same file name, and the download still
                // finds the file, so the stored file is looked up by its name alone.
                Assert.True(fileClient.DownloadFiles(new List<string> { copy }).Success);
                Assert.Equal("Rapor 1", File.ReadAllText(copy));

                var scenarioClient = scope.Resolve<IScenarioClient>();
                Assert.True(scenarioClient.UploadScenarioCaptures(new List<ScenarioCaptureModel> { new ScenarioCaptureModel { Name = "step1", Fullname = "step1.png", Capture = new byte[] { 137, 80, 78, 71, 0, 255 }, MimeType = "image/png" } }).Success);
                // The local capture folder is created before the download, which writes the file
                // into it.
                Directory.CreateDirectory(Assets.LocalCapturePath);
                Assert.True(scenarioClient.DownloadScenarioCaptures(new List<string> { "step1.png" }).Success);
                // The bytes must come back unchanged, including the 0 and 255 values.
                Assert.Equal(new byte[] { 137, 80, 78, 71, 0, 255 }, File.ReadAllBytes(Path.Combine(Assets.LocalCapturePath, "step1.png")));
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void Files_DeletedByNameFromTheGivenFolder()
        {
            using (var scope = _fixture.SignIn("robot"))
            {
                var scenarioClient = scope.Resolve<IScenarioClient>();
                Assert.True(scenarioClient.UploadScenarioCaptures(new List<ScenarioCaptureModel> { new ScenarioCaptureModel { Name = "old", Fullname = "old.png", Capture = new byte[] { 1 }, MimeType = "image/png" } }).Success);
                Directory.CreateDirectory(Assets.LocalCapturePath);
                Assert.True(scenarioClient.DownloadScenarioCaptures(new List<string> { "old.png" }).Success);
                // Deletion names the server-side folder "Captures/", where uploaded captures are
                // kept; afterwards the same download must fail.
                Assert.True(scope.Resolve<IFileClient>().DeleteFiles(new List<string> { "old.png" }, "Captures/").Success);
                Assert.False(scenarioClient.DownloadScenarioCaptures(new List<string> { "old.png" }).Success);
            }
        }

        [Fact]
        public void Captures_WithNoStoredApiAddress_GoToTheDefaultUrl()
        {
            // An empty local storage file in a unique temporary path holds no client
            // configuration, so no ApiAddress can be read from it.
            string emptyStorage = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
            var noConfiguration = new LocalStorage<ClientConfigurationModel>();
            noConfiguration.ChangeLocalStorage(emptyStorage);
            // A TypedParameter replaces the ILocalStorage dependency only for the clients resolved
            // with it, leaving the shared storage that the fixture filled untouched.
            var storage = new TypedParameter(typeof(ILocalStorage<ClientConfigurationModel>), noConfiguration);
            using (var scope = _fixture.SignIn("robot"))
            {
                // With no stored address the client still reaches the API, because the default URL
                // is the one the fixture listens on.
                Assert.True(scope.Resolve<IScenarioClient>(storage).UploadScenarioCaptures(new List<ScenarioCaptureModel> { new ScenarioCaptureModel { Name = "step2", Fullname = "step2.png", Capture = new byte[] { 2 }, MimeType = "image/png" } }).Success);
                Directory.CreateDirectory(Assets.LocalMethodCapturePath);
                // A capture uploaded through the scenario client is downloaded through the method
                // client into its own local folder.
                Assert.True(scope.Resolve<IMethodClient>(storage).DownloadMethodCaptures(new List<string> { "step2.png" }).Success);
            }
            File.Delete(emptyStorage);
        }

        [Fact]
        public void Bip_MessageSentWithItsTransactionId_HistoryFromTheService()
        {
            using (var scope = _fixture.BeginScope())
            {
                // An incoming message is stored through the service under the id "svc-1", which
                // the history query below must name.
                scope.Resolve<IBipMessagingService>().Create(new BipMessageCallbackModel { Sender = "905551112233", Content = "Merhaba", Ctype = "Text", Msgid = 5 }, "svc-1");
            }
            using (var scope = _fixture.SignIn("robot"))
            {
                var bipClient = scope.Resolve<IBipMessageClient>();
                var message = new BipSendMessageModel { Txnid = 4711, Receiver = new Receiver { Type = 2, Address = "905551112233" }, Composition = new Composition { List = new List<BipMessage> { new BipMessage { Type = 0, Message = "Selam" } } } };
                // SendMessage's answer is cast to Result<BipSendMessageResponseModel> to reach
                // Data; the Txnid sent (4711) must come back in it.
                Assert.Equal(4711, ((Result<BipSendMessageResponseModel>)bipClient.SendMessage(message, "bip-user", "bip-pass")).Data.Txnid);
                // The history for the phone number holds the message stored above, so its content
                // is "Merhaba".
                Assert.Equal("Merhaba", bipClient.GetGetMessagesByPhoneNumber("905551112233", "svc-1", null, true).Data.Single().MessageContent);
            }
        }

        [Fact]
        public void File_PdfPageConvertedToExcel_TableRowsOfThatPageInCells()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // A header row and three data rows; each PDF page receives two of them.
            var table = new[] { new[] { "No", "Customer", "Amount" }, new[] { "1", "Ada Lovelace", "120.50" }, new[] { "2", "Alan Turing", "80" }, new[] { "3", "Grace Hopper", "45" } };
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // Page 0 receives table rows 0 and 1, and page 1 receives rows 2 and 3, through the
            // index page * 2 + row.
            for (int page = 0; page < 2; page++)
            {
                var pageBuilder = builder.AddPage(PageSize.A4);
                for (int row = 0; row < 2; row++)
                    for (int column = 0; column < 3; column++)
                        pageBuilder.AddText(table[page * 2 + row][column], 12, new PdfPoint(50 + 150 * column, 700 - 20 * row), font);
            }
            File.WriteAllBytes(Path.Combine(folder, "invoices.pdf"), builder.Build());
            using (var scope = _fixture.SignIn("robot"))
            {
                var fileClient = scope.Resolve<IFileClient>();
                Assert.True(fileClient.UploadFiles(new List<string> { Path.Combine(folder, "invoices.pdf") }).Success);
                // Both page arguments are 2, and the assertions below expect only the second
                // page's rows, so this range picks that page alone.
                var converted = fileClient.ConvertPdfToExcel("invoices.pdf", "invoices.xlsx", 2, 2);
                // The API's message is shown if the conversion fails.
                Assert.True(converted.Success, converted.Message);
                Assert.True(fileClient.DownloadFiles(new List<string> { Path.Combine(folder, "invoices.xlsx") }).Success);
            }
            using (var package = new ExcelPackage(new FileInfo(Path.Combine(folder, "invoices.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets.Single();
                // A1:C2 means exactly two rows of three cells: the header row on page 1 is not
                // included.
                Assert.Equal("A1:C2", sheet.Dimension.Address);
                // Cells are enumerated row by row (A1, B1, C1, A2, B2, C2), so they match table
                // row 2 followed by table row 3.
                Assert.Equal(table[2].Concat(table[3]), sheet.Cells["A1:C2"].Select(c => c.Text));
            }
            Directory.Delete(folder, true);
        }
    }
}
