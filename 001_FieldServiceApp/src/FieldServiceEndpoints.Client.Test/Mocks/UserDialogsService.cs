using System;
using System.Threading.Tasks;

using FieldServiceApp.Services;



namespace FieldServiceEndpoints.Client.Test.Mocks
{
    internal class UserDialogsService : IDialogService
    {
        public Task ConfirmAsync(string text) => ConfirmAsync("", text);

        public Task ConfirmAsync(string title, string text) => ConfirmAsync(title, text, null);

        public Task ConfirmAsync(string title, string text, Action action)
        {
            if (action != null)
                action();
            return Task.CompletedTask;
        }

        public Task ShowMessage(string text, Action action) => ShowMessage("", text, action);
       

        public void ShowException(Exception exception, string title = null, Action action = null)
        {
        }

        Task<bool?> IDialogService.ShowMessage(string title, string text) => Task.FromResult<bool?>(null);

        public Task ShowMessage(string title, string text, Action action)
        {
            if (action != null)
                action();
            return Task.CompletedTask;

        }


    }
}
