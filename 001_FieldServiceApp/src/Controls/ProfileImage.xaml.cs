/*
 * A reusable profile picture control whose public bindable properties are copied onto two named
 * child elements from its XAML: Profile, the picture, and Edit, a small overlay button.
 * OnPropertyChanged does that copying and works out Edit's size, position and border thickness
 * from the image height. Two tap handlers do the same thing in order: first they notify listeners
 * through Command or an event, then they play a short shrink-and-fade pulse on the tapped element.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileImage : ContentView
    {
        public ProfileImage()
        {
            InitializeComponent();
            // This recognizer is attached to both the whole view and Edit, so a tap on the
            // control's own area runs the edit path too.
            var editTapGestureRecognizer = new TapGestureRecognizer();

            editTapGestureRecognizer.Tapped += async (s, e) =>
            {
                // Command is run with a null parameter, and only when CanExecute(null) allows it.
                // The OnEditorButtonTapped event is raised either way.
                if (this.Command != null && this.Command.CanExecute(null))
                {
                    this.Command.Execute(null);
                }

                this.OnEditorButtonTapped?.Invoke(this, EventArgs.Empty);

                // The scale and fade run together for 100 ms each. Awaiting both before the second
                // step ensures the reverse animation starts only after the first one ends.
                await Task.WhenAll<bool>(new Task<bool>[]{
                    Edit.ScaleTo(1.2, 100),
                    Edit.FadeTo(0.5, 100)
                }).ConfigureAwait(false);

                await Task.WhenAll<bool>(new Task<bool>[]{
                    Edit.ScaleTo(1, 100),
                    Edit.FadeTo(1, 100)
                }).ConfigureAwait(false);
            };

            GestureRecognizers.Add(editTapGestureRecognizer);
            Edit.GestureRecognizers.Add(editTapGestureRecognizer);


            var profileTapGestureRecognizer = new TapGestureRecognizer();
            // This recognizer is attached only to Profile and raises OnImageButtonTapped. It never
            // runs Command.
            profileTapGestureRecognizer.Tapped += async (s, e) =>
            {
                this.OnImageButtonTapped?.Invoke(this, EventArgs.Empty);

                await Task.WhenAll<bool>(new Task<bool>[]{
                    Profile.ScaleTo(1.2, 100),
                    Profile.FadeTo(0.5, 100),
                }).ConfigureAwait(false);

                await Task.WhenAll<bool>(new Task<bool>[]{
                    Profile.ScaleTo(1, 100),
                    Profile.FadeTo(1, 100)
                }).ConfigureAwait(false);
            };

            this.Profile.GestureRecognizers.Add(profileTapGestureRecognizer);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public Aspect Aspect
        {
            get { return (Aspect)GetValue(AspectProperty); }
            set { SetValue(AspectProperty, value); }
        }

        public double ImageHeightRequest
        {
            get { return (double)GetValue(ImageHeightRequestProperty); }
            set { SetValue(ImageHeightRequestProperty, value); }
        }

        public double ImageWidthRequest
        {
            get { return (double)GetValue(ImageWidthRequestProperty); }
            set { SetValue(ImageWidthRequestProperty, value); }
        }

        public Xamarin.Forms.Color BorderColor
        {
            get { return (Xamarin.Forms.Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public ImageSource ProfileImageSource
        {
            get { return (ImageSource)GetValue(ProfileImageSourceProperty); }
            set { SetValue(ProfileImageSourceProperty, value); }
        }

        public event EventHandler OnEditorButtonTapped;
        public event EventHandler OnImageButtonTapped;

        /// <summary>
        /// None of the BindableProperty definitions below has a propertyChanged callback, so this
        /// override is the only place their values reach Profile and Edit. Only a property whose
        /// value actually changes is copied, so Profile keeps its own value for anything left at
        /// its default.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ProfileImageSourceProperty.PropertyName)
            {
                this.Profile.Source = this.ProfileImageSource;
            }
            else if (propertyName == BorderColorProperty.PropertyName)
            {
                this.Profile.BorderColor = this.BorderColor;
            }
            else if (propertyName == ImageHeightRequestProperty.PropertyName)
            {
                // Everything here scales with the height. For example, a height of 80 gives
                // Profile a border of 5, makes Edit 30 by 30 with a border of 1, and sets Edit's
                // margin to left 50, top -80 and bottom 50.
                this.Profile.HeightRequest = this.ImageHeightRequest;
                this.Profile.BorderThickness = (float)this.ImageHeightRequest * .0625f;
                this.Edit.HeightRequest = this.ImageHeightRequest * .375;
                this.Edit.WidthRequest = this.ImageHeightRequest * .375;
                // The top margin of minus the height pulls Edit up over Profile. The left margin
                // of 0.625 times the height pushes Edit toward Profile's right edge.
                this.Edit.Margin = new Thickness(this.ImageHeightRequest - (this.ImageHeightRequest * .375), -this.ImageHeightRequest, 0, this.ImageHeightRequest - (this.ImageHeightRequest * .375));
                this.Edit.BorderThickness = (float)this.ImageHeightRequest * .0125f;
            }
            else if (propertyName == ImageWidthRequestProperty.PropertyName)
            {
                this.Profile.WidthRequest = this.ImageWidthRequest;
            }
            else if (propertyName == AspectProperty.PropertyName)
            {
                this.Profile.Aspect = this.Aspect;
            }
        }

        public static readonly BindableProperty ProfileImageSourceProperty =
            BindableProperty.Create(nameof(ProfileImageSource),
               typeof(ImageSource), typeof(ProfileImage));
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor),
               typeof(Color), typeof(ProfileImage), default(Color));
        public static readonly BindableProperty ImageHeightRequestProperty =
            BindableProperty.Create(nameof(ImageHeightRequest),
               typeof(double), typeof(ProfileImage), 0.0);

        public static readonly BindableProperty ImageWidthRequestProperty =
            BindableProperty.Create(nameof(ImageWidthRequest),
               typeof(double), typeof(ProfileImage), 0.0);

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect),
               typeof(Aspect), typeof(ProfileImage), Aspect.AspectFit);
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command),
               typeof(ICommand), typeof(ProfileImage));
    }
}
