using Android.Runtime;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>The first-run and account jobs, through the app's screens on the device runtime.</summary>
    [Collection("ApiServer")]
    public class AccountJobTests
    {
        [Fact]
        public void FirstRunShowsTheEulaAndAgreeOpensLogin()
        {
            Assert.Contains("url=file:///android_asset/EULA2.html", AppScreen.Start());
            Assert.Contains("[LoginActivity", AppScreen.Do(() => Device.Tap("buttonAgree")));
        }
    }
}
