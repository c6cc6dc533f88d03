using System.Collections.Generic;
using System.Threading.Tasks;

using FieldServiceApp.Managers;
using FieldServiceApp.Models.Data;
using FieldServiceApp.Services;


namespace FieldServiceEndpoints.Client.Test.Mocks
{
    internal class NavigationService : INavigationManager
    {
        public void PushAsyncPopUpPage(string pageUri) { }

        public void PopAsyncPopUpPage() { }

        public void PopToRootAsync() { }

        public void PopAsyncPage() { }

        public void PushAsyncPage(string pageUri, bool isModal = false) { }
        
        public Task PushSplashScreenToMainPage() => Task.CompletedTask;

        public Task<Location> GetCurrentLocation() => Task.FromResult<Location>(null);

        public Task ShowMap(double longitude, double latitude, string LocationLabel) => Task.CompletedTask;

        public Task ShowMap(List<Location> locations) => Task.CompletedTask;

        public void GoBack() { }
    }
}
