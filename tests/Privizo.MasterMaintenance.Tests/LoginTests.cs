/*
 * Each test begins by deleting and re-inserting a management user with code 951, id 'mm-tester'
 * and a password hash built from "secret", plus a matching salt row, so earlier runs leave no
 * trace. The first test builds the Login page view model, sets the id and password, and checks
 * that the command is enabled. It then calls the model's CanLogin directly and expects
 * DataManagerModel to hold user 951. The theory expects refusal for a wrong password and for an
 * unknown id.
 */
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
            // Deleting by code or by id removes this fixture's old row and any other row holding
            // the id, so the insert below cannot collide.
            Db.Execute("DELETE FROM M_ManagementUsers WHERE ManagementUserCode = 951 OR ManagementUserId = 'mm-tester'");
            Db.Execute("DELETE FROM M_ManagementUserSalts WHERE ManagementUserCode = 951");
            // The hash uses the same salt string and number that the salts row stores, so the
            // login can rebuild it from "secret".
            Db.Execute("INSERT INTO M_ManagementUsers VALUES (951, 'mm-tester', '試験者', @Hash, 1, 1, 1, NOW())",
                new { Hash = LoginModel.CreateHashedPassword("secret", "salt-of-tester", 1000) });
            Db.Execute("INSERT INTO M_ManagementUserSalts VALUES (951, 'salt-of-tester', 1000, 1, 1, NOW())");
        }

        [Fact]
        public void RightPasswordLogsInAndKeepsTheUserForEveryPage()
        {
            var viewModel = Page.Create("Login", new RegionManager());
            Page.Get<ReactiveProperty<string>>(viewModel, "ManagementUserId").Value = "mm-tester";
            Page.Get<ReactiveProperty<string>>(viewModel, "Password").Value = "secret";

            // The command (whose handler shows WPF boxes, which Mono cannot load) is enabled;
            // it hands the id and password to the model.
            Assert.True(Page.Get<ReactiveCommand>(viewModel, "LoginCommand").CanExecute());
            Assert.True(new LoginModel().CanLogin("mm-tester", "secret"));

            // The user reaches DataManagerModel only through the CanLogin call above, so these
            // checks depend on it running first.
            Assert.Equal(951, DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
            Assert.Equal(951, DataManagerModel.ManagementUserCode);
        }

        [Theory]
        [InlineData("mm-tester", "Secret")]
        [InlineData("nobody", "secret")]
        public void WrongPasswordOrUnknownUserIsRefused(string userId, string password)
        {
            // The first case differs from the stored password only by its capital S; the second id
            // has no row.
            Assert.False(new LoginModel().CanLogin(userId, password));
        }
    }
}
