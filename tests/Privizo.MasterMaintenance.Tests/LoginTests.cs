using Prism.Regions;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Reactive.Bindings;
using Xunit;

namespace Privizo.MasterMaintenance.Tests
{
    [Collection("MariaDB")]
    public class LoginTests
    {
        public LoginTests()
        {
            Db.Execute("DELETE FROM M_ManagementUsers WHERE ManagementUserCode = 901");
            Db.Execute("DELETE FROM M_ManagementUserSalts WHERE ManagementUserCode = 901");
            Db.Execute("INSERT INTO M_ManagementUsers VALUES (901, 'tester', '試験者', @Hash, 1, 1, 1, NOW())",
                new { Hash = LoginModel.CreateHashedPassword("secret", "salt-of-tester", 1000) });
            Db.Execute("INSERT INTO M_ManagementUserSalts VALUES (901, 'salt-of-tester', 1000, 1, 1, NOW())");
        }

        [Fact]
        public void RightPasswordLogsInAndKeepsTheUserForEveryPage()
        {
            var viewModel = Page.Create("Login", new RegionManager());
            Page.Get<ReactiveProperty<string>>(viewModel, "ManagementUserId").Value = "tester";
            Page.Get<ReactiveProperty<string>>(viewModel, "Password").Value = "secret";

            // The command (whose handler shows WPF boxes, which Mono cannot load) is enabled;
            // it hands the id and password to the model.
            Assert.True(Page.Get<ReactiveCommand>(viewModel, "LoginCommand").CanExecute());
            Assert.True(new LoginModel().CanLogin("tester", "secret"));

            Assert.Equal(901, DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
            Assert.Equal(901, DataManagerModel.ManagementUserCode);
        }

        [Theory]
        [InlineData("tester", "Secret")]
        [InlineData("nobody", "secret")]
        public void WrongPasswordOrUnknownUserIsRefused(string userId, string password)
        {
            Assert.False(new LoginModel().CanLogin(userId, password));
        }
    }
}
