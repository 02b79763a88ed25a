/*
 * Exercises the detector and the program's entry point through real calls, checking exit codes,
 * parsed student details and the JSON incident bodies that a one-shot local HTTP listener captures
 * at BrandIdentity.ApiEndpoint. JWTs are built in the tests from JSON payloads, and the throttle
 * test uses a fresh key so that earlier calls in the same process can't affect it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BridaNix;
using BridaNix.Security;
using Xunit;

namespace BridaNix.Tests
{
    // One class, so the tests that listen on the gateway's port never run in parallel.
    public class ScreenRecorderDetectorTests
    {
        private static string Jwt(string payloadJson, bool quoted = false)
        {
            // Base64url encoding: the '=' padding is removed and '+' and '/' become '-' and '_',
            // the alphabet JWT segments use.
            string B64Url(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            string token = B64Url("{\"alg\":\"HS256\"}") + "." + B64Url(payloadJson) + ".signature";
            return quoted ? $"\"{token}\"" : token;
        }

        // Plays the edge gateway for one request: answers it with the given status and hands back its JSON body.
        private static async Task<(T result, JsonElement incident)> WithGateway<T>(int status, Func<Task<T>> call)
        {
            using var listener = new HttpListener();
            // ApiEndpoint is stored without a trailing slash, and HttpListener prefixes must end
            // in one, so exactly one is added here.
            listener.Prefixes.Add(BrandIdentity.ApiEndpoint + "/");
            listener.Start();
            // The wait for a request starts before call() runs, so the listener is already waiting
            // when the code under test posts.
            var contextTask = listener.GetContextAsync();
            var resultTask = call();

            var context = await contextTask;
            Assert.Equal("POST", context.Request.HttpMethod);
            Assert.Equal("/api/security/incident", context.Request.Url!.AbsolutePath);
            string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            context.Response.StatusCode = status;
            // Closing with keep-alive off ends the exchange, so the awaited call can finish and
            // the next test can bind the port again.
            context.Response.KeepAlive = false;
            context.Response.Close();

            // Clone keeps the incident readable after the parsed document is no longer in use.
            return (await resultTask, JsonDocument.Parse(body).RootElement.Clone());
        }

        [Fact]
        public async Task Main_ReportsARunningProhibitedToolAndEndsTheSession()
        {
            // Copying /bin/sleep under the name bdcam gives a real process with that name for 60
            // seconds, so this test needs a Unix-like system.
            string dir = Directory.CreateTempSubdirectory().FullName;
            string fakeTool = Path.Combine(dir, "bdcam");
            File.Copy("/bin/sleep", fakeTool);
            using var tool = Process.Start(fakeTool, "60");
            try
            {
                string jwt = Jwt("{\"id\":42,\"full_name\":\"Ana Silva\",\"email\":\"ana@example.com\",\"privilege_level\":0}");
                var (exitCode, incident) = await WithGateway(201, () => Program.Main(new[] { jwt }));

                Assert.Equal(1, exitCode);
                Assert.Equal("Prohibited Tool (Bandicam)", incident.GetProperty("violation_type").GetString());
                // The detector reports the process as bdcam.exe, with the PID of the copied
                // process.
                Assert.StartsWith($"Prohibited Process: bdcam.exe (PID: {tool.Id})\nFriendly Name: Bandicam\n",
                    incident.GetProperty("violation_detail").GetString());
                Assert.Equal("AIO", incident.GetProperty("tenant").GetString());
                var student = incident.GetProperty("student_info");
                // A numeric id in the token comes back as the string "42".
                Assert.Equal("42", student.GetProperty("id").GetString());
                Assert.Equal("Ana Silva", student.GetProperty("full_name").GetString());
                Assert.Equal("ana@example.com", student.GetProperty("email").GetString());
            }
            finally
            {
                // Killing the process in finally means no bdcam stays running, even when an
                // assertion fails.
                tool.Kill();
                tool.WaitForExit();
                Directory.Delete(dir, true);
            }

            // With the tool gone and no token, Main returns 0, provided no other prohibited tool
            // runs on the machine.
            Assert.Equal(0, await Program.Main(Array.Empty<string>()));
        }

        [Fact]
        public void ExtractStudentInfoFromJwt_ReadsAQuotedTokenWithAStringPrivilege()
        {
            // The token is wrapped in quotes, and privilege_level is the string "2", which still
            // counts as above 0 and so as privileged staff.
            var student = ScreenRecorderDetector.ExtractStudentInfoFromJwt(
                Jwt("{\"id\":\"s-7\",\"full_name\":\"Jo\",\"email\":\"jo@example.com\",\"device_id\":\"dev-1\",\"privilege_level\":\"2\"}", quoted: true));

            Assert.NotNull(student);
            Assert.Equal("s-7", student!.Id);
            Assert.Equal("Jo", student.FullName);
            Assert.Equal("jo@example.com", student.Email);
            Assert.Equal("dev-1", student.DeviceId);
            Assert.True(student.IsPrivilegedStaff);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("   ")]
        [InlineData("no-dots-here")]
        [InlineData("header.***.signature")]
        [InlineData("header.bm90IGpzb24.signature")] // "not json"
        public void ExtractStudentInfoFromJwt_GivesNullForAnEmptyOrMalformedToken(string? token)
        {
            Assert.Null(ScreenRecorderDetector.ExtractStudentInfoFromJwt(token));
        }

        [Theory]
        [InlineData(1, "Action: Session Permitted (Privileged Educator / Staff Telemetry)")]
        [InlineData(0, "Action: Session Terminated Immediately")]
        public async Task VirtualMachineAlert_PermitsOnlyPrivilegedStaff(int privilege, string expectedAction)
        {
            var student = new StudentInfo("1", "Staff", "s@example.com", "dev-9", privilege);
            // The outcome line at the end of violation_detail depends only on the privilege level,
            // and device_id is taken from the student.
            var (sent, incident) = await WithGateway(200, () => ScreenRecorderDetector.SendVirtualMachineDiscordAlertAsync("VBox", student));

            Assert.True(sent);
            Assert.EndsWith(expectedAction, incident.GetProperty("violation_detail").GetString());
            Assert.Equal("dev-9", incident.GetProperty("device_id").GetString());
        }

        [Fact]
        public async Task Incident_WithoutAStudent_FallsBackToTheHardwareId()
        {
            // With no student, device_id falls back to the machine's hardware id and student_info
            // is JSON null.
            var (_, incident) = await WithGateway(201, () => ScreenRecorderDetector.SendMemoryDumpDiscordAlertAsync("/tmp/app.dmp", null));

            Assert.Equal(HardwareFingerprint.GetHardwareId(), incident.GetProperty("device_id").GetString());
            Assert.Equal(JsonValueKind.Null, incident.GetProperty("student_info").ValueKind);
        }

        [Fact]
        public async Task Incident_IsNotSentWhenTheGatewayRefusesItOrCannotBeReached()
        {
            // A 500 answer from the gateway makes the send report false.
            var (sent, _) = await WithGateway(500, () => ScreenRecorderDetector.SendSandboxDiscordAlertAsync("Sandboxie", null));
            Assert.False(sent);

            // No listener is running here, so the gateway can't be reached and the send also
            // reports false.
            Assert.False(await ScreenRecorderDetector.SendAffinityTamperDiscordAlertAsync(0, null));
        }

        [Fact]
        public void ShouldThrottleStaffAlert_HoldsBackRepeatsWithinTheWindowPerStaffAndViolation()
        {
            string staff = Guid.NewGuid().ToString("N");

            Assert.False(ScreenRecorderDetector.ShouldThrottleStaffAlert(staff, "VM"));
            // Changing the case of both the staff id and the violation still hits the same entry,
            // so the key ignores case.
            Assert.True(ScreenRecorderDetector.ShouldThrottleStaffAlert(staff.ToUpperInvariant(), "vm"));
            Assert.False(ScreenRecorderDetector.ShouldThrottleStaffAlert(staff, "Sandbox"));
            Assert.False(ScreenRecorderDetector.ShouldThrottleStaffAlert(staff + "x", "VM"));
            // A zero window never holds an alert back, even right after an earlier one.
            Assert.False(ScreenRecorderDetector.ShouldThrottleStaffAlert(staff, "VM", TimeSpan.Zero));
        }
    }
}
