using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TorreRa;
using TorreRa.Models;
using TorreRa.ViewModels;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The rules the jobs rest on, through the core's classes against the web API stand-in.</summary>
    [Collection("ApiServer")]
    public class ApiTests
    {
        private static async Task<T> Get<T>(string url)
        {
            HttpResponseMessage response = await new WebApiCall().DoApiCall(url);
            Assert.NotNull(response);
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        private static Task<string> SignIn(string name, string password) =>
            Get<string>($"api/LoginApi?loginname={Uri.EscapeDataString(name)}&loginpassword={Uri.EscapeDataString(password)}");

        [Fact]
        public async Task LoginRepliesFollowTheAccountState()
        {
            Assert.Equal("Login successful.", await SignIn("demo", "Demo@1234"));
            Assert.Equal("You are using the default password. Please change your password.", await SignIn("newuser", "Welcome1"));
            Assert.StartsWith("P15", await SignIn("soon15", "Soon15@1234"));
            Assert.StartsWith("P30", await SignIn("soon30", "Soon30@1234"));
            Assert.StartsWith("PEXP", await SignIn("expired", "Expired@1234"));
            string wrong = await SignIn("demo", "wrong"), unknown = await SignIn("nobody", "Demo@1234"), locked = await SignIn("locked", "Locked@1234");
            Assert.Equal(wrong, unknown);
            Assert.NotEqual(wrong, locked);
            Assert.DoesNotContain(new[] { wrong, locked }, r => r.StartsWith("P") || r == "Login successful.");

            LoginDetailsModel lookup = await Get<LoginDetailsModel>("api/LoginApi?loginname=nobody");
            Assert.Equal("NA", lookup.EmailAddress);
            Assert.False((await Get<LoginDetailsModel>("api/LoginApi?loginname=locked")).IsActive);
            Assert.NotEqual("N", (await Get<LoginDetailsModel>("api/LoginApi?loginname=expired")).IsExpired);
            lookup = await Get<LoginDetailsModel>("api/LoginApi?loginname=demo");
            Assert.True(lookup.IsActive && lookup.IsExpired == "N");
            Assert.Equal("A link to reset your password has been sent to your e-mail address.",
                await Get<string>($"api/LoginApi?loginname=demo&fullname={lookup.FirstName} {lookup.LastName}&emailaddress={lookup.EmailAddress}"));
            Assert.Equal("The e-mail address does not match the one on record.", await Get<string>("api/LoginApi?loginname=demo&fullname=Dana Mills&emailaddress=other@edge.example"));
        }

        [Fact]
        public async Task AcknowledgingTwiceAnswersAlreadyAcknowledged()
        {
            var model = new WidgetViewModel();
            Assert.Contains(await model.AllAlerts(1, "1002", 1), a => a.AlertID == 9005 && !a.IsAcknowledged);

            Assert.Equal(1, await model.UpdateAlert(9005, true, "Checked by the test – valve closed", 1, DateTime.Now));
            Assert.Equal(-99, await model.UpdateAlert(9005, true, "", 1, DateTime.Now));
            Assert.Equal(-1, await model.UpdateAlert(1, true, "", 1, DateTime.Now));

            Assert.Contains(await model.AllAlerts(1, "1002", 1), a => a.AlertID == 9005 && a.IsAcknowledged);
            Assert.Equal("Checked by the test – valve closed", (await model.GetCommentHistory(9005)).First().Comments);
        }

        [Fact]
        public async Task TemporaryThresholdIsReadBack()
        {
            var model = new WidgetViewModel();
            DateTime from = DateTime.Now, to = new DateTime(from.Year, from.Month, from.Day, 17, 45, 0).AddDays(20);

            int id = await model.UpdateTemporaryTheshold(9006, from, to, 4321.5f, 1);
            Assert.NotEqual(0, id);
            AlertThreshold threshold = await model.GetTemporaryThreshold(9006);
            Assert.Equal(id, threshold.Id);
            Assert.Equal(4321.5, threshold.Threshold);
            Assert.Equal(to, threshold.ValidTo.Value);

            Assert.Equal(0, await model.UpdateTemporaryTheshold(1, from, to, 1f, 1));
            Assert.Equal(0, (await model.GetTemporaryThreshold(1)).Id);
        }

        [Fact]
        public async Task EcoSavingsAreFilteredByPeriod()
        {
            var daily = await new WidgetViewModel().GetEcoSavings(1, "", 1, 1);
            var yearly = await new WidgetViewModel().GetEcoSavings(1, "", 1, 4);
            var siteYearly = await new WidgetViewModel().GetEcoSavings(1, "1001", 1, 4);

            Assert.Equal(new[] { "EMISSION", "ENERGY", "VOLUME" }, daily.Select(s => s.ParameterName).OrderBy(n => n));
            Assert.All(daily, s => Assert.Equal(1, s.DataTypeID));
            Assert.All(yearly, s => Assert.Equal(4, s.DataTypeID));
            double Energy(System.Collections.Generic.List<EcoSavingsModel> rows) => rows.Single(s => s.ParameterName == "ENERGY").SavingsValue.Value;
            Assert.True(Energy(yearly) > Energy(daily) * 300);
            Assert.True(Energy(siteYearly) < Energy(yearly));
            Assert.Empty(await new WidgetViewModel().GetEcoSavings(1, "", 1, 7));
        }
    }
}
