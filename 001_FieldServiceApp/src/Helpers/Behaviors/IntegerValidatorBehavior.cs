/*
 * Keeps an Entry's text parseable as an int and reverts any change that fails int.TryParse; empty
 * text is allowed.
 */
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Behaviors
{
	public class IntegerValidatorBehavior : Behavior<Entry>
	{
		protected override void OnAttachedTo(Entry entry)
		{
			entry.TextChanged += OnEntryTextChanged;
			base.OnAttachedTo(entry);
		}

		protected override void OnDetachingFrom(BindableObject bindable)
		{
			if(!(bindable is Entry entry)) return;
			entry.TextChanged -= OnEntryTextChanged;
			base.OnDetachingFrom(entry);
		}

		void OnEntryTextChanged(object sender, TextChangedEventArgs args)
		{
			bool isValid = int.TryParse(args.NewTextValue, out _);
			// "12a" reverts, and so does "3000000000" because it exceeds int range. An empty
			// string is accepted through the null/empty check.
			if(!isValid && !string.IsNullOrEmpty(args.NewTextValue))
			{
				((Entry) sender).Text = args.OldTextValue;
			}
			else
			{
				((Entry)sender).Text = args.NewTextValue;
			}
		}
	}
}
