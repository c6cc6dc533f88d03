/*
 * Moves customer data between a schema-driven record API and a flat object. GetFields turns the
 * object's property names into the schema field ids to request, and Convert reads those same names
 * back out of a read response to fill a Customer.
 */
using FieldServiceApp.Controls;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Swagger.Model;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FieldServiceApp.Views.PopupViews
{
    public partial class CustomerSearch : ContentView
    {
        private class Customer
        {
            public string FirstName { get; set; }
            public string FullName { get; set; }
            public string LastName { get; set; }
            public string Department { get; set; }
            public string Email { get; set; }
            public string Phone { get; set; }
            public string BusObId { get; set; }
            public string BusObRecId { get; set; }

            /// <summary>
            /// Each property name is matched exactly against a definition name. Names without a
            /// definition, or with an empty id, are dropped, so the result can hold fewer ids than
            /// there are properties. SingleOrDefault throws if two definitions share a name.
            /// </summary>
            public static List<string> GetFields(SchemaResponse schema)
            {
                return new Customer().GetType().GetProperties()
                    .Select(item => item.Name)
                    .Select(field => schema.FieldDefinitions.SingleOrDefault(x => x.Name == field)?.FieldId)
                    .Where(item => !string.IsNullOrEmpty(item))
                    .ToList();
            }

            public static Customer Convert(ReadResponse readResponse)
            {
                // The two record ids come straight from the response. The other fields are read by
                // name, and those names must match the property names that GetFields requested.
                return new Customer
                {
                    BusObId = readResponse.BusObId,
                    BusObRecId = readResponse.BusObRecId,
                    FirstName = readResponse.ReadFieldInformation("FirstName"),
                    LastName = readResponse.ReadFieldInformation("LastName"),
                    Department = readResponse.ReadFieldInformation("Department"),
                    FullName = readResponse.ReadFieldInformation("FullName"),
                    Phone = readResponse.ReadFieldInformation("Phone"),
                    Email = readResponse.ReadFieldInformation("Email")
                };
            }
        }
    }
}
