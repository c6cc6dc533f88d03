/*
 * Builds the root page from its compiled XAML and binds it to the shared view model instance,
 * logging then rethrowing any failure while fetching it.
 */
namespace FieldServiceApp.Views;

using System;
using Forms = global::Xamarin.Forms;
using Models.ViewModels;

[Forms.Xaml.XamlCompilation(Forms.Xaml.XamlCompilationOptions.Compile)]
public partial class RootPage
    : Forms.ContentPage
{
    public RootPage()
    {
        this.InitializeComponent();

        try
        {
            this.BindingContext = RootPageViewModel.Instance;
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
            // A bare throw keeps the original stack trace, so construction still fails after the
            // console log.
            throw;
        }
    }
}
