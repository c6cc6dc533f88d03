/*
 * Keeps an Entry's text to values that parse as a decimal once minus signs are ignored, putting
 * the previous text back when they don't. The handler is added on attach and removed on detach,
 * and any exception in it is swallowed.
 */
using System;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Behaviors
{
	public class DecimalValidatorBehavior : Behavior<Entry>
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
			try
			{
				if (string.IsNullOrWhiteSpace(args.NewTextValue))
                {
					return;
                }
				string value = ((Entry)sender).Text;
				// Only the stripped copy is parsed, so "-1.5" passes the check as "1.5" while the
				// Entry keeps the new text with its minus.
				if (value.Contains("-"))
				{
					value = value.Replace("-", string.Empty);
				}
				bool isValid = decimal.TryParse(value, out _);
				if (!isValid)
				{
					((Entry)sender).Text = args.OldTextValue;
				}
				else
				{
					((Entry)sender).Text = args.NewTextValue;
				}
			}
			catch
			{	//ignore
			}
		}
	}
}
