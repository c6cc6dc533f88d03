/*
 * Toolbar view model. A one-second timer keeps date and time strings current, and the other
 * members expose the last sync time held in Settings, the active user's avatar, name and company,
 * an online status, and padding and font sizes chosen by platform and idiom.
 */
using System;
using FieldServiceApp.Helpers;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public class ToolBarBindingModel : ViewModelBase
    {
	    public ToolBarBindingModel()
	    {
		    // The timer keeps repeating because UpdateDateTime returns true, and it is never
		    // stopped here.
		    Device.StartTimer(TimeSpan.FromSeconds(1), UpdateDateTime);
	    }

	    private bool UpdateDateTime()
	    {
		    CurrentDate = string.Format("{0:dd/MM/yyyy}", DateTime.Now);
		    CurrentTime = string.Format("{0:HH:mm:ss}", DateTime.Now);
		    // Returning false would end the timer after one tick.
		    return true;
	    }

		public string LastSynchronized
        {
            // Read from and written to Settings, so the value outlives this object.
            get => Settings.LastSynchronized;
			set
			{
				Settings.LastSynchronized = value;
				OnPropertyChanged("LastSynchronized");
			}
        }

        /// <summary>
        /// Unlike ProfileViewModel, this does not fall back to a placeholder image.
        /// </summary>
        public ImageSource ImgUserImage => ImageSource.FromStream(() => new System.IO.MemoryStream(StaticData.ActiveUser.Avatar));
        public string LblFullName => StaticData.ActiveUser.ReadFieldInformation("FullName");
        public string LblCompany => StaticData.ActiveUser.ReadFieldInformation("Company");

		string _onlineStatus;

	    public string OnlineStatus
	    {
			// A null or empty status shows "N/A".
			get { return !string.IsNullOrEmpty(_onlineStatus) ? _onlineStatus : "N/A"; }
			set
			{
				_onlineStatus = value;
				OnPropertyChanged("OnlineStatus");
			}
		}

		string _currentTime;
		public string CurrentTime
		{
			get
			{
				return _currentTime;
			}
			set
			{
				// Equal values return early, so the date raises its event only when the day
				// changes, not every second.
				if (_currentTime == value)
				{
					return;
				}

				_currentTime = value;
				OnPropertyChanged("CurrentTime");
			}
		}

		string _currentDate;
		public string CurrentDate
		{
			get
			{
				return _currentDate;
			}
			set
			{
				if (_currentDate == value)
				{
					return;
				}

				_currentDate = value;
				OnPropertyChanged("CurrentDate");
			}
		}

		public Thickness ScreenPadding
		{
			get 
			{
				// iOS gets 18 at the top and 5 on the other sides. Other platforms get 5 all
				// round.
				return Device.RuntimePlatform == Device.iOS ? (new Thickness(5, 18, 5, 5)) : new Thickness(5);
			}
		}

	    /// <summary>
	    /// Phones use a fixed 9. Other idioms use the platform's Small size for a Label.
	    /// </summary>
	    public double LabelFontSize => Device.Idiom != TargetIdiom.Phone ? Device.GetNamedSize(NamedSize.Small, typeof(Label)) : 9;
		
	}
}
