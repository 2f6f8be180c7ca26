using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using BelviVo;
using kG;
using LanraVia;
using LicenceServer;
using Xunit;
using Tests.Start;

namespace Tests.BelviVo.kG
{
    // Runs in the started program: the account manager needs QvxApp's edition.
    [Collection("Program")]
    public class AccountTests
    {
        [Fact]
        public async Task WithTheRefusingLicenceServerTheAccountStaysUnlicensed()
        {
            MyHttpClient.InitNative(_ => new HttpClient(new LicenceServerHandler()));
            PlatformDependant.AppDataRootFolder = Directory.CreateTempSubdirectory().FullName;
            var account = new AccountManager();
            account.DXG().Username = "someone@example.org";
            account.DXG().Password = "secret";

            await Assert.ThrowsAnyAsync<Exception>(() => account.rX6());
            await Assert.ThrowsAnyAsync<Exception>(() => account.yXX());

            Assert.False(account.GXT().Verified);
            Assert.Empty(account.GXT().Modules);
            Assert.False(account.EmH());
            Assert.False(QvxApp.ActualVersion.tBxI(Feature.Projects));
            Assert.True(QvxApp.ActualVersion.tBxI(Feature.Basic));
        }
    }
}
