using Xunit;

namespace Tests
{
    public class StartUpTests
    {
        [Fact]
        public void FirstLaunchAsksForSignInAndLaterLaunchShowsMainMenu()
        {
            string data;
            using (var host = new HostProcess())
            {
                data = host.DataPath;
                host.Send("frames 120");
                Assert.Contains("Game Services Menu/Panel", host.Show()["panels"]);
                host.Send("click ButtonNo", "back");
                host.Quit();
            }
            using (var host = new HostProcess(data))
            {
                host.Send("frames 120");
                var screen = host.Show();
                Assert.Contains("state=MainMenuLevelState", screen["run"]);
                Assert.Contains("Main Menu/Panel", screen["panels"]);
            }
        }
    }
}
