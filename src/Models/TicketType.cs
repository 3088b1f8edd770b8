/*
 * Describes a kind of ticket that can be created, along with the input fields it asks for. The
 * display properties turn the raw config strings into text for the UI, and TicketTypeArgs passes a
 * TicketType to event handlers.
 */
using Sollalin.Resources;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sollalin.Models
{
    public class TicketType
    {
        public string config_id {get; set;}
        public string config_name {get; set;}
        public string config_description { get; set; }
        public string config_type {get;set;}
        public string config_api { get; set;}
        public string config_message { get; set; }
        public List<Config_Input> config_input { get; set; }

        public string DisplayTitle
        {
            get
            {
                // config_name is placed into the localized CreateTicketConf format string.
                return string.Format(AppResources.CreateTicketConf, config_name);
            }
        }

        public string DisplayDescription
        {
            get
            {
                // Never null, so a binding shows an empty text when there is no description.
                return config_description ?? string.Empty;
            }
        }
    }

    /// <summary>
    /// One input field of a ticket type: its key, its label, an optional default and placeholder, a
    /// fixed list of values and whether it must be filled.
    /// </summary>
    public class Config_Input
    {
        public string name { get; set; }
        public string display_name { get; set;}
        public string default_value {get;set;}
        public string placeholder { get; set; }
        public string[] values { get; set; }
        public bool mandatory { get; set; }
    }

    public class TicketTypeArgs : EventArgs
    {
        public TicketType ticketType;

        public TicketTypeArgs(TicketType tt)
        {
            ticketType = tt;
        }
    }
}
