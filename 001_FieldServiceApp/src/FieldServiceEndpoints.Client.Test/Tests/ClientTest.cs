using System;

using System.Text.RegularExpressions;
using FieldServiceApp.Managers;
using FieldServiceApp.ServiceEndpoints;
using FieldServiceEndpoints.Client.Test.Mocks;
using FieldServiceEndpoints.Client.Test.Modules;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using SettingsPluginNet.Abstractions;



namespace FieldServiceEndpoints.Client.Test.Tests
{
    [TestClass]
    public class ClientTest
    {
        private static ISettings _settings;
        private static INetworkRequest _networkRequest;



        [TestInitialize]
        public void Initialize()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                                                       {
                                                           var assemblyName = new Regex(",.*").Replace(args.Name, string.Empty) + ".dll";
                                                           return System.Reflection.Assembly.LoadFile(System.IO.Directory.GetCurrentDirectory() + @"\" + assemblyName);
                                                       };
            _settings = MockGenerator.GetSettings();
            _networkRequest = NetworkMockGenerator.GetNetworkRequest();
        }

        [TestCleanup]
        public void Cleanup()
        {
            _settings.RemoveAll();
        }

        [TestMethod]
        public void LoginFail()
        {
            var authenticateEndpoint = new AuthenticateEndpoint(_settings, _networkRequest);
            var credential = new Credential { Username = "user.name", Password = "12345" };

            var task = authenticateEndpoint.Login(credential);
            task.Wait();

            Assert.IsFalse(task.Result.LoginSuccessfull);
            Assert.IsNull(task.Result.Exception);
            Assert.AreEqual(NetworkAccess.Internet, task.Result.NetworkAccess);
        }


        [TestMethod]
        public void LoginSuccess()
        {
            var authenticateEndpoint = new AuthenticateEndpoint(_settings, _networkRequest);
            var credential = new Credential { Username = "supervisor@company.example", Password = "<password>" };
            var databaseService = new DatabaseService(MockGenerator.GetDatabaseConnection());

            var task = authenticateEndpoint.Login(credential);
            task.Wait();

            Assert.IsTrue(task.Result.LoginSuccessfull);
            Assert.IsNull(task.Result.Exception);
            Assert.AreEqual(NetworkAccess.Internet, task.Result.NetworkAccess);
        }
    }
}
