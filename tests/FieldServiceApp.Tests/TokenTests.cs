/*
 * Calls the app's own API client directly in the test process, not through screens, and checks the
 * results against the server's token store. Before each test, SignIn points the app's data at a
 * new device directory, sets the stored credentials and clears ActiveToken, so every test starts
 * without a token. The tests then follow a token being fetched, reused, renewed, revoked and
 * replaced by comparing CheckTokenResponse statuses with the records in Store.Tokens.
 */
using System;
using System.Linq;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.LanneviaConnector;
using FieldServiceApp.Models;
using FieldServiceApp.Models.Enum;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using static FieldServiceApp.Tests.AppRun;

namespace FieldServiceApp.Tests
{
    /// <summary>The token rules that every call to the server rests on (the app's own client, in this process).</summary>
    [TestClass]
    public class TokenTests
    {
        [TestInitialize]
        public void SignIn()
        {
            // The data directory is set before any client call, so settings and tokens go to a new
            // device directory.
            Environment.SetEnvironmentVariable("FSA_DATA_DIR", NewDevice());
            Settings.CompanyCode = CompanyCode;
            Settings.UserName = "scarter";
            Settings.Password = "Contoso#2024";
            StaticData.ActiveToken = null;
        }

        [TestMethod]
        public void ATokenIsFetchedKeptAndRenewedWithItsRefreshTokenWhenExpired()
        {
            // With no token, the first check fetches one and reports Renewed. The second reports
            // Valid and keeps the same object.
            Assert.AreEqual(ServiceTokenStatus.Renewed, LanneviaServiceApi.Instance.CheckTokenResponse());
            var first = StaticData.ActiveToken;
            Assert.AreEqual(ServiceTokenStatus.Valid, LanneviaServiceApi.Instance.CheckTokenResponse());
            Assert.AreSame(first, StaticData.ActiveToken);

            // "r" writes the RFC 1123 form. One minute in the past makes the token count as
            // expired on the next check.
            first.Expires = DateTime.UtcNow.AddMinutes(-1).ToString("r");
            Assert.AreEqual(ServiceTokenStatus.Renewed, LanneviaServiceApi.Instance.CheckTokenResponse());

            var renewed = Store.Tokens.Single(t => t.Access == StaticData.ActiveToken.AccessToken);
            Assert.AreNotEqual(first.AccessToken, renewed.Access);
            Assert.IsTrue(Store.Tokens.Single(t => t.Access == first.AccessToken).Revoked);   // the refresh grant replaced it
            // A user call right after renewal succeeds with the new token.
            Assert.IsNotNull(LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3("scarter", AuthModes.Internal, false));
        }

        [TestMethod]
        public void AWrongPasswordGetsNoToken()
        {
            Settings.Password = "Wrong#1";

            // A refused password reports NewToken and leaves ActiveToken null.
            Assert.AreEqual(ServiceTokenStatus.NewToken, LanneviaServiceApi.Instance.CheckTokenResponse());
            Assert.IsNull(StaticData.ActiveToken);
        }

        [TestMethod]
        public void LogOutRevokesTheTokenAndTheNextCallSignsInAgain()
        {
            LanneviaServiceApi.Instance.CheckTokenResponse();
            var token = StaticData.ActiveToken.AccessToken;

            LanneviaServiceApi.Instance.ServiceLogoutUserV1(false);

            Assert.IsTrue(Store.Tokens.Single(t => t.Access == token).Revoked);
            // After log out, a user call still succeeds. The ?. covers a null ActiveToken, and
            // whatever token is active must differ from the revoked one.
            Assert.IsNotNull(LanneviaUsersApi.Instance.UsersGetUserByLoginIdV3("scarter", AuthModes.Internal, false));
            Assert.AreNotEqual(token, StaticData.ActiveToken?.AccessToken);
        }
    }
}
