/*
 * Tests UserManager's login, registration, token renewal, password change and log-off against a
 * Loopback server. RunAsync points the shared Swagger configuration at the server, subscribes to
 * the manager's login-status changes and runs one job. Each test's answer function maps a "METHOD
 * /path" string and the request body to a JSON reply, or to null for requests it does not expect.
 * The assertions then read the returned message, the recorded status sequence and the JWT held in
 * both Swagger's default configuration and GlobalConfig's user configuration.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AccountManagement;
using PeldeRen.Tests.Cache;
using PeldeRen.Tests.ClientLibrary;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Xunit;
using Zensatec.ClientModel;
using Zensatec.Configuration;
using SwaggerConfiguration = IO.Swagger.Client.Configuration;

namespace PeldeRen.Tests.Account
{
    /// <summary>The account jobs through UserManager against a back end on 127.0.0.1.</summary>
    // The collection runs one at a time the tests that point IO.Swagger.Client.Configuration.Default elsewhere.
    [Collection(TemporaryCacheDirectory.Name)]
    public class UserManagerTests
    {
        /// <summary>
        /// A successful sign-in reply. Its token jwt-new is what the tests expect in both
        /// configurations afterwards, and its screenName is what Status.ScreenName should show.
        /// </summary>
        private const string LoggedIn = "{\"success\":true,\"userId\":7,\"userName\":\"user\",\"screenName\":\"Name\",\"token\":\"jwt-new\"}";
        /// <summary>
        /// A reply that succeeds but asks for re-registration. In the renewal test, the
        /// RegisterRequiredEvent handler decides what follows it.
        /// </summary>
        private const string RegisterRequired = "{\"success\":true,\"registerRequired\":true,\"userId\":3}";

        /// <summary>
        /// The base path is set before the manager is built, and the handler is attached before the
        /// job, so every status change the job causes is recorded. The server is disposed when the
        /// job returns, so the manager handed back can be inspected but not used for more requests.
        /// </summary>
        private static async Task<(UserManager manager, List<LoginStatus> seen)> RunAsync(Func<string, string, object> answer, Func<UserManager, Task> job)
        {
            using (var backEnd = new Loopback(answer))
            {
                SwaggerConfiguration.Default.BasePath = backEnd.Address;
                var manager = new UserManager();
                var seen = new List<LoginStatus>();
                manager.Status.LoginStatusChanged += (s, e) => seen.Add(e.NewLoginStatus);
                await job(manager);
                return (manager, seen);
            }
        }

        [Theory]
        [InlineData("good", "")]
        [InlineData("bad", "wrong password")]
        public async Task LogInSignsInOrReportsTheServersReason(string password, string expected)
        {
            string message = null;
            // Only the login request is answered, and the password is judged from the JSON body.
            // "good" gets LoggedIn; anything else gets the failure reply, whose errorMessage
            // TryLoginMainUser must return.
            var (manager, seen) = await RunAsync((request, body) => request != "POST /Auth/Login" ? null
                : body.Contains("\"password\":\"good\"") ? LoggedIn : "{\"success\":false,\"errorMessage\":\"wrong password\"}",
                async m => message = await m.TryLoginMainUser("user", password));

            Assert.Equal(expected, message);
            var success = expected == "";
            // Either way the manager reports LoggingIn first, then settles on LoggedIn or falls
            // back to LoggedOut.
            Assert.Equal(success ? new[] { LoginStatus.LoggingIn, LoginStatus.LoggedIn } : new[] { LoginStatus.LoggingIn, LoginStatus.LoggedOut }, seen.ToArray());
            Assert.Equal(success ? "Name" : null, manager.Status.ScreenName);
            Assert.Equal(success ? "jwt-new" : null, SwaggerConfiguration.Default.JwtToken);
            if (success) Assert.Equal("jwt-new", GlobalConfig.User.Config.JwtToken);
        }

        [Fact]
        public async Task RegisterPostsTheNewUserAndReturnsTheReply()
        {
            string sent = null;
            Zensatec.Entity.Model.LoginResponse reply = null;
            await RunAsync((request, body) =>
            {
                if (request != "POST /Auth/RegisterMainUser") return null;
                sent = body;
                return LoggedIn;
            }, async m => reply = await m.RegisterMainUser("user", "secret", "a@b.c", "Name"));

            Assert.True(reply.success);
            Assert.Contains("\"userName\":\"user\"", sent);
            Assert.Contains("\"email\":\"a@b.c\"", sent);
            Assert.Contains("\"screenName\":\"Name\"", sent);
        }

        [Theory]
        [InlineData(LoggedIn, null, LoginStatus.LoggedIn, "jwt-new")]
        [InlineData("{\"success\":false}", null, LoginStatus.LoggedOut, null)]
        // Re-registration is asked for and nobody completes it: the session is dropped.
        [InlineData(RegisterRequired, null, LoginStatus.LoggedOut, null)]
        // Re-registration is completed: the session is renewed with the new user's token.
        [InlineData(RegisterRequired, "jwt-registered", LoginStatus.LoggedIn, "jwt-new")]
        public async Task TryLoginRenewsTheSavedSessionOrLogsOff(string renewal, string registeredToken, LoginStatus status, string token)
        {
            // TryLogin starts from the saved token jwt-saved. The handler acts as the registration
            // page: it succeeds only when the case supplies a token, which it hands back as
            // NewJwtToken.
            GlobalConfig.User.Config.JwtToken = "jwt-saved";
            EventHub.RegisterEventHandler<RegisterRequiredEvent>(RegisterRequiredEvent.IDENTITY, e =>
            {
                e.Success = registeredToken != null;
                e.NewJwtToken = registeredToken;
                return Task.CompletedTask;
            });
            // The reply depends on the token Swagger currently sends. In the last case, jwt-saved
            // gets RegisterRequired, the handler returns jwt-registered, and a second renewal with
            // that token gets LoggedIn, so jwt-new ends up saved in both places.
            var (manager, _) = await RunAsync((request, body) =>
                request != "GET /Auth/RenewToken" ? null
                : SwaggerConfiguration.Default.JwtToken == "jwt-saved" ? renewal
                : SwaggerConfiguration.Default.JwtToken == "jwt-registered" ? LoggedIn : null,
                m => m.TryLogin());

            Assert.Equal(status, manager.Status.LoginStatus);
            Assert.Equal(token, GlobalConfig.User.Config.JwtToken);
            Assert.Equal(token, SwaggerConfiguration.Default.JwtToken);
        }

        [Theory]
        [InlineData("{\"success\":true}", true)]
        [InlineData("{\"success\":false,\"errorMessage\":\"old password\"}", false)]
        public async Task ChangePasswordSendsBothPasswords(string reply, bool expected)
        {
            // Starts as the opposite of the expected result, so the assertion holds only if
            // UpdateUserPassword really returned that result.
            bool changed = !expected;
            await RunAsync((request, body) =>
                request == "POST /Auth/UpdatePassword" && body.Contains("\"oldPassword\":\"old\"") && body.Contains("\"newPassword\":\"new\"") ? reply : null,
                async m => changed = await m.UpdateUserPassword("old", "new"));

            Assert.Equal(expected, changed);
        }

        [Fact]
        public async Task LogOffClearsTheToken()
        {
            // Every request gets the LoggedIn reply, so the sign-in succeeds before the log-off.
            var (manager, seen) = await RunAsync((request, body) => LoggedIn, async m =>
            {
                await m.TryLoginMainUser("user", "good");
                // The account page logs off through the interface.
                ((IUserManager)m).LogOff();
            });

            // Only the last status is checked, since the sign-in first records LoggingIn and
            // LoggedIn.
            Assert.Equal(LoginStatus.LoggedOut, seen[seen.Count - 1]);
            Assert.Null(GlobalConfig.User.Config.JwtToken);
            Assert.Null(SwaggerConfiguration.Default.JwtToken);
        }
    }
}
