// Stand-in for Rg.Plugins.Popup: PopupNavigation.Instance keeping the stack of open popups (the device prints PopupStack)
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    /// <summary>Adds and removes popups on the main thread, sending Appearing/Disappearing as the Android popup platform does.</summary>
    class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack { get { lock (_stack) return _stack.ToList(); } }

        /// <summary>
        /// animate is ignored and nothing is drawn on screen; Rg.Plugins.Popup plays the page's
        /// animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            lock (_stack) _stack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
        });

        public Task PopAsync(bool animate = true) => RemovePageAsync(PopupStack.Last(), animate);

        public async Task PopAllAsync(bool animate = true)
        {
            foreach (var page in PopupStack.Reverse()) await RemovePageAsync(page, animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            lock (_stack) if (!_stack.Remove(page)) return;
            page.SendDisappearing();
            page.Parent = null;
        });
    }
}
