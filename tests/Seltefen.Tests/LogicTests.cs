/*
 * Integration tests for the logic engine of a running host. Each test builds a SeltefenHost,
 * creates command templates, stores a logic graph built with Graph, then fires commands, web
 * requests or clock ticks and checks the resulting last values, logs or responses. Some tests go
 * through the admin web pages to save, switch, export, import and render logics. Others call
 * LogicsService.ExamineOp on a single operator and read the tuple it returns. Because logics run
 * in the background, results are polled with ExpectValue or checked after fixed delays.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;
using Seltefen.Base.Models;
using Seltefen.Base.Models.API;
using Seltefen.Base.Models.DB;
using Seltefen.Base.Models.Logics;
using Seltefen.Core.Service;

namespace Seltefen.Tests
{
    public class LogicTests
    {
        /// <summary>
        /// Field set for an OpCommand operator. The template ID is sent as a string and the value
        /// type is always StringText. value goes to customPickerValB as the fixed value; with
        /// useInput the tests expect the incoming value to be written instead, which is why they
        /// pass null there.
        /// </summary>
        static object Cmd(int id, string type, string cmd, string value, bool useInput = false) =>
            new { customPickerCmd = id.ToString(), customNtype = type, customNcmd = cmd, customNvt = "StringText", customPickerValB = value, customPickerUseInputValue = useInput };

        /// <summary>
        /// Adds one template row and returns the ID that the database assigned during SaveChanges.
        /// Operators refer to a template by this ID through customPickerCmd.
        /// </summary>
        static int Template(SeltefenHost host, string type, string cmd, WidgetValueTypes vt = WidgetValueTypes.StringText)
        {
            using var db = host.Service.GetCoreDatabase();
            var tpl = new CommandTemplate { Name = "Kommando " + cmd, Type = type, Command = cmd, NeededValueType = vt };
            db.CommandTemplates.Add(tpl);
            db.SaveChanges();
            return tpl.CommandTemplateID;
        }

        /// <summary>
        /// Stores the logic straight through the service, without the admin form. The name is
        /// always L, which the export test relies on for its file name.
        /// </summary>
        static void SaveLogic(SeltefenHost host, Graph g) =>
            host.Service.LogicsService.SaveLogic(new LogicEntry { LogicName = "L", Enabled = true, Data = g.Json.ToString() });

        /// <summary>
        /// Broadcasts a command as if a plugin had sent it. Tests use this to set a template's last
        /// value and to fire command triggers without HTTP.
        /// </summary>
        static void Send(SeltefenHost host, string type, string cmd, string value) =>
            host.Service.BroadcastToPlugins(new CommandItem { Type = type, Command = cmd, Value = value });

        /// <summary>
        /// A new context with AsNoTracking reads the stored value as it is now, not a cached
        /// entity. Single throws when no template or more than one template matches. LastValue
        /// stays null until a command for the template has arrived.
        /// </summary>
        static string Value(SeltefenHost host, string type, string cmd)
        {
            using var db = host.Service.GetCoreDatabase();
            return db.CommandTemplates.AsNoTracking().Single(x => x.Type == type && x.Command == cmd).LastValue;
        }

        /// <summary>Waits for the template's last value (the logics run in the background).</summary>
        static async Task ExpectValue(SeltefenHost host, string type, string cmd, string expected)
        {
            // Polls at most 50 times, 100 ms apart, so about five seconds. The final assertion
            // then reports the expected and actual value if the wait ran out.
            for (int i = 0; i < 50 && Value(host, type, cmd) != expected; i++) await Task.Delay(100);
            Assert.Equal(expected, Value(host, type, cmd));
        }


        /// <summary>
        /// For a JObject body, ToString gives its JSON text, which is sent as UTF-8
        /// application/json.
        /// </summary>
        static Task<HttpResponseMessage> PostJson(HttpClient client, string url, object body) =>
            client.PostAsync(url, new StringContent(body.ToString(), Encoding.UTF8, "application/json"));

        [Fact]
        public async Task LogicSavedFromTheEditorRunsOnAPostedCommand()
        {
            using var host = new SeltefenHost();
            var admin = await host.AdminClient();
            int a = Template(host, "Test", "A", WidgetValueTypes.TrueOrFalse);
            int b = Template(host, "Test", "B", WidgetValueTypes.TrueOrFalse);
            // A fires the trigger when its value equals true, and only output_1 is linked. The
            // path then runs through a 200 ms wait into the command that sets B to true.
            var g = new Graph()
                .Op("operator1", "OpTriggerCommand", new { customPickerCmd = a.ToString(), customNtype = "Test", customNcmd = "A", customNvt = "TrueOrFalse", customPickerOp = "==", customPickerValA = "true", customPickerValB = "" }, "output_1", "output_2")
                .Op("operator2", "OpCommandWait", new { customWaitMs = 200 })
                .Op("operator3", "OpCommand", new { customPickerCmd = b.ToString(), customNtype = "Test", customNcmd = "B", customNvt = "TrueOrFalse", customPickerValA = "true", customPickerValB = "" })
                .Link("operator1", "output_1", "operator2").Link("operator2", "output_1", "operator3");

            // LogicID 0 creates a new logic. In a fresh host this is logic 1, so the answer is a
            // script that redirects to that logic's detail page.
            var saved = await PostJson(admin, "/Admin/Logic/Save", new JObject { ["LogicID"] = 0, ["LogicEnabled"] = true, ["LogicName"] = "A schaltet B", ["graph"] = g.Json });
            Assert.Equal("<script>window.location.replace(\"/Admin/Logic/Detail/1\");</script>", await saved.Content.ReadAsStringAsync());
            Assert.Contains("A schaltet B", await admin.GetStringAsync("/Admin/Logic/Detail/1"));
            // The logic list shows the core enable/disable command for logic 1, which the next
            // test uses to switch the logic.
            Assert.Contains("CoreCmdEnabledDisableLogic1", await admin.GetStringAsync("/Admin/Logic"));

            await host.Client().PostAsync("/api/Cmd", new StringContent("{\"Type\":\"Test\",\"Command\":\"A\",\"Value\":\"false\"}", Encoding.UTF8, "application/json"));
            // A fixed pause instead of polling, because the expected outcome here is that nothing
            // happens. With false the condition fails, so B keeps its null value.
            await Task.Delay(500);
            Assert.Null(Value(host, "Test", "B"));
            await host.Client().PostAsync("/api/Cmd", new StringContent("{\"Type\":\"Test\",\"Command\":\"A\",\"Value\":\"true\"}", Encoding.UTF8, "application/json"));
            // Polled because the 200 ms wait operator delays the write to B.
            await ExpectValue(host, "Test", "B", "true");

            // Saving again with LogicID 1 updates the existing logic. The answer is then a save
            // message instead of a redirect.
            var again = await PostJson(admin, "/Admin/Logic/Save", new JObject { ["LogicID"] = 1, ["LogicEnabled"] = true, ["LogicName"] = "A schaltet B", ["graph"] = g.Json });
            Assert.Contains("Daten wurden gespeichert", await again.Content.ReadAsStringAsync());

            // A deleted logic no longer answers.
            await SeltefenHost.PostForm(admin, "/Admin/Logic", "/Admin/Logic/Delete/1", new Dictionary<string, string>());
            // B is set to false first, so a run of the deleted logic would be visible as true.
            Send(host, "Test", "B", "false");
            await host.Client().PostAsync("/api/Cmd", new StringContent("{\"Type\":\"Test\",\"Command\":\"A\",\"Value\":\"true\"}", Encoding.UTF8, "application/json"));
            // The pause is longer than the graph's 200 ms wait, so a surviving logic would have
            // written B by now.
            await Task.Delay(500);
            Assert.Equal("false", Value(host, "Test", "B"));
        }

        [Fact]
        public async Task LogicIsSwitchedByItsCommandAndBySwitchEnabled()
        {
            using var host = new SeltefenHost();
            var admin = await host.AdminClient();
            SaveLogic(host, new Graph().Op("op1", "OpTriggerWebAPI", new { customWebapiID = "w" }));
            var logics = (LogicsService)host.Service.LogicsService;
            // After saving, the single trigger of the enabled logic is registered as an active
            // operator.
            Assert.Single(logics.ActiveOperators);

            // The Core command named after logic 1 disables it. This both removes its active
            // operators and stores Enabled as false.
            Send(host, "Core", "CoreCmdEnabledDisableLogic1", "false");
            Assert.Empty(logics.ActiveOperators);
            Assert.False(host.Service.LogicsService.GetAll().Single().Enabled);

            // SwitchEnabled turns the logic back on. It registers its trigger again and writes
            // true back as the last value of the core command.
            await admin.GetAsync("/Admin/Logic/SwitchEnabled/1");
            Assert.Single(logics.ActiveOperators);
            Assert.Equal("true", Value(host, "Core", "CoreCmdEnabledDisableLogic1"));
        }

        [Fact]
        public async Task WebApiActionStartsItsTrigger()
        {
            using var host = new SeltefenHost();
            int r = Template(host, "T", "R");
            SaveLogic(host, new Graph()
                .Op("op1", "OpTriggerWebAPI", new { customWebapiID = "garage" })
                .Op("op2", "OpCommand", Cmd(r, "T", "R", null, useInput: true))
                .Link("op1", "output_1", "op2"));

            var client = host.Client();
            // The ID matches customWebapiID, so the value reaches the trigger's output. Because
            // the command uses its input, that value becomes R's last value. The HTTP answer
            // itself is empty.
            Assert.Equal("", await client.GetStringAsync("/api/WebApi?ID=garage&Value=offen"));
            await ExpectValue(host, "T", "R", "offen");
            // Without a Value parameter the endpoint answers with an error text instead of firing.
            Assert.Equal("ID or value not set", await client.GetStringAsync("/api/WebApi?ID=garage"));
        }

        [Fact]
        public async Task ExportedLogicImportsIntoAFreshHost()
        {
            string export;
            using (var first = new SeltefenHost())
            {
                var admin = await first.AdminClient();
                int a = Template(first, "Test", "A");
                int b = Template(first, "Test", "B");
                // B is used twice: it must be exported once.
                SaveLogic(first, new Graph()
                    .Op("op1", "OpTriggerCommand", new { customPickerCmd = a.ToString(), customNtype = "Test", customNcmd = "A", customPickerUseOutputValue = true })
                    .Op("op2", "OpCommand", Cmd(b, "Test", "B", "x", useInput: true))
                    .Op("op3", "OpCommandGetLastValue", new { customPickerCmd = b.ToString(), customNtype = "Test", customNcmd = "B" })
                    .Link("op1", "output_1", "op2").Link("op2", "output_1", "op3"));
                // The export file is named after the logic, here L.
                var answer = await admin.GetAsync("/Admin/Logic/Export/1");
                Assert.Equal("L.json", answer.Content.Headers.ContentDisposition.FileName);
                export = await answer.Content.ReadAsStringAsync();
            }

            using var host = new SeltefenHost();
            var client = await host.AdminClient();
            // Created before the import, so the imported A cannot take the ID it had in the
            // exporting host. The check below then proves that IDs were remapped.
            int other = Template(host, "Test", "anderes");
            var upload = new MultipartFormDataContent { { new StringContent(export), "file", "L.json" } };
            string result = await (await client.PostAsync("/Admin/Logic/Import", upload)).Content.ReadAsStringAsync();
            Assert.StartsWith("Logik importiert.", result);
            // Two new templates, A and B, even though the graph refers to B twice.
            Assert.Contains("2 neue Kommandos", result);
            Assert.Contains("1 neue Logiken", result);

            var logic = host.Service.LogicsService.GetAll().Single();
            using (var db = host.Service.GetCoreDatabase())
            {
                int newA = db.CommandTemplates.Single(x => x.Command == "A").CommandTemplateID;
                Assert.NotEqual(1, newA);
                // The stored graph data now carries the new ID in op1's customPickerCmd, so the
                // trigger listens to the imported A.
                Assert.Equal(newA, (int)JObject.Parse(logic.Data)["operators"]["op1"]["customPickerCmd"]);
            }
            // End to end after the import: 7 on A passes through op1's output value into op2,
            // which writes it to B.
            Send(host, "Test", "A", "7");
            await ExpectValue(host, "Test", "B", "7");
        }

        [Fact]
        public async Task EveryOperatorPanelRendersAsAFragment()
        {
            using var host = new SeltefenHost();
            var admin = await host.AdminClient();
            Template(host, "Test", "A");
            // Every operator type that has a panel, plus one unknown name to reach the fallback
            // panel.
            string[] types = { "OpTriggerCommand", "OpTriggerPointInTime", "OpTriggerTimeInterval", "OpTriggerWebAPI", "OpTriggerAlexa", "OpTriggerAlexaInfo", "OpTriggerGeoFence",
                "OpFilterCommand", "OpFilterCondition", "OpFilterJson2Value", "OpFilterXPath2Value", "OpFilterSplitter", "OpFilterMapper",
                "OpCommand", "OpCommandWait", "OpCommandText", "OpCommandEmail", "OpCommandSSH", "OpCommandJsonRest", "OpCommandLog", "OpCommandGetLastValue", "OpCommandPush", "Unbekannt" };
            foreach (var type in types)
            {
                // Each panel is requested for the made-up ID operator7, so the answer must echo
                // that ID.
                var answer = await PostJson(admin, "/Admin/Logic/OperatorDetail", new JObject { ["customType"] = type, ["operatorId"] = "operator7" });
                string html = await answer.Content.ReadAsStringAsync();
                Assert.True(answer.IsSuccessStatusCode, type);
                // The answer must be a fragment for the editor, not a full page.
                Assert.DoesNotContain("<html", html);
                Assert.Contains("deleteOperator', 'operator7'", html);
                // Known types must render a save call. The unknown name must render the fallback
                // text instead.
                Assert.Contains(type == "Unbekannt" ? "Unbekannter Baustein" : "saveData", html);
            }
            // The link detail box carries the delete call for the linkId it was asked for.
            Assert.Contains("deleteLink', '3'", await admin.GetStringAsync("/Admin/Logic/DetailBoxLink?linkId=3"));
        }

        [Fact]
        public async Task TriggerOutputsFollowMatchAndCommandsRunOncePerRun()
        {
            using var host = new SeltefenHost();
            int hi = Template(host, "T", "hoch"), lo = Template(host, "T", "tief"), r = Template(host, "T", "R");
            SaveLogic(host, new Graph()
                .Op("t1", "OpTriggerCommand", new { customNtype = "T", customNcmd = "A", customNvt = "Decimal", customPickerOp = ">>", customPickerValB = "5" }, "output_1", "output_2")
                .Op("c1", "OpCommand", Cmd(hi, "T", "hoch", "ja"))
                .Op("c2", "OpCommand", Cmd(lo, "T", "tief", "ja"))
                .Link("t1", "output_1", "c1").Link("t1", "output_2", "c2")
                // Both outputs of a pass-through trigger reach the same command.
                .Op("t2", "OpTriggerCommand", new { customNtype = "T", customNcmd = "P", customPickerUseOutputValue = true }, "output_1", "output_2")
                .Op("c3", "OpCommand", Cmd(r, "T", "R", null, useInput: true))
                .Link("t2", "output_1", "c3").Link("t2", "output_2", "c3"));

            // "7,5" is read as the decimal 7.5, which is greater than 5, so only output_1 fires
            // and only hoch is written.
            Send(host, "T", "A", "7,5");
            await ExpectValue(host, "T", "hoch", "ja");
            // output_2 did not fire, so tief has never received a value.
            Assert.Null(Value(host, "T", "tief"));
            Send(host, "T", "A", "3");
            // 3 is not greater than 5, so output_2 fires and tief is written.
            await ExpectValue(host, "T", "tief", "ja");

            Send(host, "T", "P", "1");
            await ExpectValue(host, "T", "R", "1");
            // Waits a little longer so a second, late run of c3 would also have reached the log.
            // The log must still hold exactly one T/R entry, checked through fields 1 and 2 of
            // each entry.
            await Task.Delay(300);
            Assert.Single(host.Service.LastLogs, l => l[1] == "T" && l[2] == "R");
        }

        [Fact]
        public async Task FiltersChooseTheirOutputAndValue()
        {
            using var host = new SeltefenHost();
            var logics = (LogicsService)host.Service.LogicsService;
            // ExamineOp returns whether the run goes on (Item1), which outputs fire (Item2) and
            // the value passed on (Item3). With no previous operator, input is the value being
            // examined.
            Task<Tuple<bool, List<string>, string>> Run(LogicOp op, string input) => logics.ExamineOp(op, null, input);
            // customPickerOutVal1 is empty, and the check on 259 shows that output_1 then passes
            // the input through unchanged.
            LogicOpFilterCondition Cond(string op, string val, string path = null) =>
                new() { customType = "OpFilterCondition", customPickerOp = op, customPickerConditionVal = val, customValTrav = path, customPickerOutVal1 = "" };

            // Conditions compare as the input's type: bool, decimal (comma or point), integer, text.
            Assert.Equal("output_1", (await Run(Cond("==", "1"), "true")).Item2.Single());
            // The comma and point forms compare as the same number, 7.5 >= 7.5, so output_1 fires.
            Assert.Equal("output_1", (await Run(Cond(">=", "7.5"), "7,5")).Item2.Single());
            // 3 >> 5 is false, so the condition takes output_2.
            Assert.Equal("output_2", (await Run(Cond(">>", "5"), "3")).Item2.Single());
            // Text comparison is case-sensitive: On is not equal to on, so output_2 fires.
            Assert.Equal("output_2", (await Run(Cond("==", "on"), "On")).Item2.Single());
            // The path $.t takes 19 from the JSON input, and 19 << 20 is true.
            Assert.Equal("output_1", (await Run(Cond("<<", "20", "$.t"), "{\"t\": 19}")).Item2.Single());
            var withValue = Cond("!=", "0");
            withValue.customPickerOutVal2 = "aus";
            // 0 != 0 is false, so output_2 fires and carries its configured value aus instead of
            // the input.
            Assert.Equal(("output_2", "aus"), ((await Run(withValue, "0")).Item2.Single(), (await Run(withValue, "0")).Item3));
            // 5 != 0 is true, and the empty output_1 value lets the input 5 through.
            Assert.Equal("5", (await Run(withValue, "5")).Item3);

            // Mapper: case-insensitive lines; mode 1 passes unmapped values, mode 0 stops.
            var map = new LogicOpFilterMapper { customType = "OpFilterMapper", customValMapvalues = "on|1\r\noff|0", customValMode = "1" };
            // ON matches the line on|1 despite the case difference, so 1 is passed on.
            Assert.Equal("1", (await Run(map, "ON")).Item3);
            // x matches no line; mode 1 lets the input through unchanged.
            Assert.Equal("x", (await Run(map, "x")).Item3);
            map.customValMode = "0";
            // In mode 0 an unmapped value stops the run, so Item1 is false.
            Assert.False((await Run(map, "x")).Item1);

            // Splitter: zero-based index, escaped separators, optional regex.
            var split = new LogicOpFilterSplitter { customType = "OpFilterSplitter", customValSplitvalue = ";", customValSplitindex = "1" };
            // Splitting a; b ;c on ; gives element 1 as " b ", which comes back trimmed as b.
            Assert.Equal("b", (await Run(split, "a; b ;c")).Item3);
            // The separator is the two characters backslash and n, which the splitter must turn
            // into a newline. Element 1 is then "Temp 42 C", and the regex keeps 42.
            split.customValSplitvalue = "\\n";
            split.customValRegex = "\\d+";
            Assert.Equal("42", (await Run(split, "x\nTemp 42 C")).Item3);

            var json = new LogicOpFilterJson2Value { customType = "OpFilterJson2Value", customValTrav = "$.a.b", customPickerTransform = "int2bool" };
            // $.a.b selects 1, which int2bool turns into true.
            Assert.Equal("true", (await Run(json, "{\"a\":{\"b\":1}}")).Item3);
            var xpath = new LogicOpFilterXPath2Value { customType = "OpFilterXPath2Value", customValXPath = "//b", customValRegex = "\\d+" };
            // //b selects "21 C", and the regex keeps 21.
            Assert.Equal("21", (await Run(xpath, "<p>Temp <b>21 C</b></p>")).Item3);

            // The command filter compares the template's last value and can pass its input on.
            Template(host, "T", "F");
            // Sets F's last value to on, which the filter compares instead of its input.
            Send(host, "T", "F", "on");
            var filter = new LogicOpFilterCommand { customType = "OpFilterCommand", customNtype = "T", customNcmd = "F", customNvt = WidgetValueTypes.StringText, customPickerOp = "==", customPickerValB = "on", customPickerUseInputValueForOutput = true };
            // on equals on, so output_1 fires. With customPickerUseInputValueForOutput the output
            // carries the input in, not the last value.
            Assert.Equal(("output_1", "in"), ((await Run(filter, "in")).Item2.Single(), (await Run(filter, "in")).Item3));
            filter.customPickerValB = "off";
            // on no longer equals off, so output_2 fires.
            Assert.Equal("output_2", (await Run(filter, "in")).Item2.Single());
        }

        [Fact]
        public async Task TimeTriggersMatchTheirTicks()
        {
            using var host = new SeltefenHost();
            int p = Template(host, "T", "pit"), i = Template(host, "T", "iv");
            // Times mix HH:mm and HH:mm:ss. The ticks show a weekday or a day of the month is
            // enough, but the month must match. The interval trigger fires every 1800 s from
            // 06:00, so 08:00 is the fourth step, while 08:10 and 05:30 are not steps.
            SaveLogic(host, new Graph()
                .Op("pit", "OpTriggerPointInTime", new { customTimes = "05:30;08:00:00;08:10;20:30", customMonths = new[] { 12 }, customWeekdays = new[] { 1 }, customDays = new[] { 20 } })
                .Op("c1", "OpCommand", Cmd(p, "T", "pit", "x"))
                .Op("iv", "OpTriggerTimeInterval", new { customStarttime = "06:00:00", customInterval = 1800 })
                .Op("c2", "OpCommand", Cmd(i, "T", "iv", "x"))
                .Link("pit", "output_1", "c1").Link("iv", "output_1", "c2"));
            var logics = (LogicsService)host.Service.LogicsService;

            // A tick runs the point-in-time triggers first, then the interval triggers.
            async Task Tick(DateTime t, string pit, string iv)
            {
                // Both values are reset to - so every tick starts without results from the last
                // one.
                Send(host, "T", "pit", "-");
                Send(host, "T", "iv", "-");
                logics.OnTicker(t);
                // Waits for whichever trigger is expected to fire, preferring the interval
                // trigger. Every tick expects at least one of them to fire.
                await ExpectValue(host, "T", iv == "x" ? "iv" : "pit", "x");
                // An extra pause, so a trigger that should not have fired has time to show up
                // before both values are compared.
                await Task.Delay(200);
                Assert.Equal((pit, iv), (Value(host, "T", "pit"), Value(host, "T", "iv")));
            }
            await Tick(new DateTime(2026, 12, 14, 8, 0, 0), "x", "x");   // a Monday in December
            await Tick(new DateTime(2026, 12, 15, 8, 0, 0), "-", "x");   // Tuesday the 15th: neither weekday nor day
            await Tick(new DateTime(2026, 12, 20, 20, 30, 0), "x", "x"); // Sunday the 20th
            await Tick(new DateTime(2026, 11, 16, 8, 0, 0), "-", "x");   // a Monday in November
            await Tick(new DateTime(2026, 12, 14, 8, 10, 0), "x", "-");  // between two intervals
            await Tick(new DateTime(2026, 12, 14, 5, 30, 0), "x", "-");  // before the interval's start
        }

        const string SshUser = "seltefen-ssh", SshPassword = "seltefen-ssh"; // created by .ci/run

        [Fact]
        public async Task SshOperatorRunsItsCommandOnTheHost()
        {
            using var host = new SeltefenHost();
            // A unique file name in the temp folder, so an old file cannot make the test pass.
            string marker = Path.Combine(Path.GetTempPath(), "seltefen-ssh-" + Guid.NewGuid().ToString("N"));
            // The SSH target is the loopback host, so the file created by the remote command is
            // visible to this process.
            await ((LogicsService)host.Service.LogicsService).ExamineOp(new LogicOpCommandSSH { customType = "OpCommandSSH", customHostIP = "127.0.0.1", customhostUser = SshUser, customhostPass = SshPassword, customhostCmd = "touch " + marker });
            Assert.True(File.Exists(marker), $"needs sshd on 127.0.0.1:22 and the user {SshUser} (.ci/run)");
        }

        /// <summary>
        /// Runs a python3 helper for a test and kills it with its whole process tree on Dispose.
        /// </summary>
        sealed class Server : IDisposable
        {
            readonly Process process;

            public Server(int port, params string[] args)
            {
                var psi = new ProcessStartInfo("/usr/bin/python3") { RedirectStandardOutput = true };
                foreach (var a in args) psi.ArgumentList.Add(a);
                process = Process.Start(psi);
                // Tries to connect up to 100 times, 100 ms apart, about ten seconds in all. The
                // constructor returns on the first connection that succeeds.
                for (int i = 0; i < 100; i++)
                {
                    try { using var c = new TcpClient("127.0.0.1", port); return; } catch (SocketException) { Thread.Sleep(100); }
                }
                throw new Exception("server did not start: " + string.Join(" ", args));
            }

            public void Dispose() => process.Kill(true);
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port. That port is read and released
            // again, so the helper server can bind it.
            var l = new TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// CallerFilePath supplies this source file's path, so the servers folder is found next to
        /// the test project whatever the working directory is.
        /// </summary>
        static string ServersDir([System.Runtime.CompilerServices.CallerFilePath] string here = null) =>
            Path.Combine(Path.GetDirectoryName(here), "..", "servers");

        [Fact]
        public async Task CommandOperatorsReachRealServersAndTheLog()
        {
            using var host = new SeltefenHost();
            var logics = (LogicsService)host.Service.LogicsService;
            string dir = Directory.CreateTempSubdirectory("seltefen-logic").FullName;

            int smtpPort = FreePort();
            // The SMTP helper listens on the free port and writes each received mail into
            // dir/mail.
            using var smtp = new Server(smtpPort, Path.Combine(ServersDir(), "smtpd.py"), smtpPort.ToString(), Path.Combine(dir, "mail"));
            // Six configuration values are stored before the email operator runs, among them the
            // loopback host and the helper's port.
            foreach (var (id, value) in new[] { (20, "home@example.org"), (21, "127.0.0.1"), (22, "user"), (23, "pw"), (24, smtpPort.ToString()), (25, "0") })
                host.Service.Config.SaveConfig(id, value);
            // ###VALUE### in the subject and the body is replaced by the input true.
            await logics.ExamineOp(new LogicOpCommandEmail { customType = "OpCommandEmail", customEmailReceiver = "admin@example.org", customEmailSubject = "B ist ###VALUE###", customEmailContent = "Wert ###VALUE###" }, null, "true");
            // The helper stores each mail as one file under mail/new, and exactly one mail is
            // expected.
            string mail = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "mail", "new")).Single());
            Assert.Contains("Subject: B ist true", mail);
            Assert.Contains("Wert true", mail);

            File.WriteAllText(Path.Combine(dir, "wetter.json"), "{\"t\": 21.5}");
            int httpPort = FreePort();
            using var http = new Server(httpPort, "-m", "http.server", "--bind", "127.0.0.1", "--directory", dir, httpPort.ToString());
            // ###VALUE### in the URL becomes wetter, so the request fetches wetter.json from the
            // helper HTTP server.
            var rest = new LogicOpCommandJsonRest { customType = "OpCommandJsonRest", customPickerRequestType = "GET", customValUrl = $"http://127.0.0.1:{httpPort}/###VALUE###.json", customValPostDataRaw = "" };
            // The response body comes back unchanged as the value passed on.
            Assert.Equal("{\"t\": 21.5}", (await logics.ExamineOp(rest, null, "wetter")).Item3);

            // Value type 0 logs a decimal: "21,5" is stored as 21.5 and the input is passed on
            // unchanged.
            var log = new LogicOpCommandLog { customType = "OpCommandLog", customValueKey = "temp", customPickerValueType = 0 };
            Assert.Equal("21,5", (await logics.ExamineOp(log, null, "21,5")).Item3);
            using (var logs = host.Service.PersistentLogService.GetLogsDatabase())
                Assert.Equal(21.5m, logs.Logs.Single(x => x.Key == "temp").ValAsDec);
            // Logging changes only: a change of sign is a change, for decimals and integers.
            log.customValueSaveChangedOnly = true;
            // -21,5 differs from the last logged 21.5 only in sign, and it still counts as a
            // change and is logged.
            await logics.ExamineOp(log, null, "-21,5");
            // Value type 1 logs integers. The pair 3 and -3 checks the same sign rule for them.
            var steps = new LogicOpCommandLog { customType = "OpCommandLog", customValueKey = "stufe", customPickerValueType = 1, customValueSaveChangedOnly = true };
            await logics.ExamineOp(steps, null, "3");
            await logics.ExamineOp(steps, null, "-3");
            using (var logs = host.Service.PersistentLogService.GetLogsDatabase())
            {
                // Each key holds exactly its two rows in insertion order, so no entry was skipped
                // or logged twice.
                Assert.Equal(new decimal?[] { 21.5m, -21.5m }, logs.Logs.Where(x => x.Key == "temp").OrderBy(x => x.LogID).Select(x => x.ValAsDec).ToArray());
                Assert.Equal(new int?[] { 3, -3 }, logs.Logs.Where(x => x.Key == "stufe").OrderBy(x => x.LogID).Select(x => x.ValAsInt).ToArray());
            }

            Template(host, "T", "L");
            Send(host, "T", "L", "42");
            // The operator returns T/L's last value, 42, as the value passed on.
            Assert.Equal("42", (await logics.ExamineOp(new LogicOpCommandGetLastValue { customType = "OpCommandGetLastValue", customNtype = "T", customNcmd = "L" })).Item3);
        }
    }
}
