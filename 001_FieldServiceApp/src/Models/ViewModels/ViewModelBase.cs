/*
 * Base for the view models. It raises INotifyPropertyChanged events either with a name supplied
 * explicitly or, through CallerMemberName, with the calling property's name, and it holds a
 * SidePanel view that any derived model can bind.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        ContentView _sidePanel;

        /// <summary>
        /// Called from a property accessor with no argument, this raises the event for that
        /// property's name. The derived classes here pass names explicitly instead.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ContentView SidePanel
        {
            get { return _sidePanel; }
            set
            {
                _sidePanel = value;
                OnPropertyChanged("SidePanel");
            }
        }

        /// <summary>
        /// Stores the value through ref and raises the event only when the default equality
        /// comparer sees a change. Setting the same value twice raises nothing the second time.
        /// </summary>
        protected void OnPropertyChanged<TData>(ref TData storage, TData value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<TData>.Default.Equals(storage, value))
            {

                return;
            }

            storage = value;
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(propertyName));
        }
    }
}
