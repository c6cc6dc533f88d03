using System;
using System.Threading.Tasks;
using FieldServiceApp.Services;


namespace FieldServiceEndpoints.Client.Test.Mocks
{
    internal class DialogService : IDialogService
    {
        private bool _acceptConfirmation;
        private Task _showResult;

        public void AcceptConfirmation()
        {
            _acceptConfirmation = true;
        }

        public Task ConfirmAsync(string text) => ConfirmAsync(string.Empty, text);

        public Task ConfirmAsync(string title, string text) => ShowMessage(title, text);
        

        public Task ConfirmAsync(string title, string text, Action action) => ShowMessage(title, text);
        

        public Task ShowMessage(string text, Action action) => ShowMessage(string.Empty, text, action);
        

        public void ShowException(Exception exception, string title = null, Action action = null)
        {
        }

        public Task<bool?> ShowMessage(string title, string text) => Task.FromResult<bool?>(_acceptConfirmation);

    
        public Task ShowMessage(string title, string text, Action action)
        {
            action();
            return Task.CompletedTask;
        }

        public Task ShowResult() => _showResult ?? Task.CompletedTask;
        
    }
}
