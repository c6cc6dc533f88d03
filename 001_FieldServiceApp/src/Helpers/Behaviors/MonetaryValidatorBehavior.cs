/*
 * Limits an Entry to digits and dots by checking each character against an allowed set. A
 * disallowed character brings back the old text, unless the new text contains a minus, in which
 * case only the minus signs are removed.
 */
using System;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Behaviors
{
	public class MonetaryValidatorBehavior : Behavior<Entry>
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
			const string allowedCharacters = "1234567890.";
			if (string.IsNullOrEmpty(args.NewTextValue)) return;
			// Only the characters are checked, not their order or count, so "1.2.3" is kept.
			for(var i = 0; i < args.NewTextValue.Length; i ++)
			{
				var isValid = false;
				for(var j = 0; j < allowedCharacters.Length; j ++)
				{
					if (args.NewTextValue.ToCharArray()[i] != allowedCharacters.ToCharArray()[j]) continue;
					isValid = true;
					break;
				}

				// The reassignment runs once for each disallowed character found.
				if(isValid) continue;
				((Entry)sender).Text = args.NewTextValue.Contains("-") ? args.NewTextValue.Replace("-", string.Empty) : args.OldTextValue;
			}
				
		}
	}
}
