/*
 * Formats an Entry as a colon-separated duration while typing. A colon is appended after the
 * second and fifth characters, a colon typed anywhere else brings back the old text, and minus
 * signs are removed. Any exception in the handler is swallowed.
 */
using System;
using Xamarin.Forms;

namespace FieldServiceApp.Helpers.Behaviors
{
	public class DurationValidatorBehavior : Behavior<Entry>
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
				if (string.IsNullOrWhiteSpace(args.NewTextValue))                                      // IsEmpty
				{
					return;
				}                                      
				// Typing "12" sets Text to "12:", which raises TextChanged again at length 3, and
				// that call takes the colon branch below.
				if (args.NewTextValue.Length == 2 || args.NewTextValue.Length == 5)             //Trigger on third and six characters
				{
					if (!args.NewTextValue.Contains(":"))
					{
						((Entry)sender).Text = args.NewTextValue.Insert(args.NewTextValue.Length, ":");
						return;
					}
				}

				// A trailing colon is kept only at length 3 or 6. For example, "1:" at length 2
				// already contains a colon, skips the insert above and reverts here.
				if (args.NewTextValue.Substring(args.NewTextValue.Length - 1).Contains(":"))     //Check input in regards to the symbol
				{
					if (args.NewTextValue.Length == 3 || args.NewTextValue.Length == 6)
					{
						((Entry)sender).Text = args.NewTextValue;                                // ^^ {   :  } Scenario                    
					}
					else
					{
						((Entry)sender).Text = args.OldTextValue;                                // Rejection point 			          
					}
				}
				else
				{
					((Entry)sender).Text = args.NewTextValue;                                    // General validation	  
				}
                // This reads args.NewTextValue, so its result replaces whatever the branch above
                // assigned.
                if (args.NewTextValue.Contains("-"))                                              //  No negative - not allowed
				{
					((Entry)sender).Text = args.NewTextValue.Replace("-", string.Empty);
				}
			}
			catch
			{	//ignore
			}
		}
	}
}
