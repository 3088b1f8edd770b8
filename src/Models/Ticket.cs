/*
 * Ticket record that also drives a list row, adding derived display values to the fields it is
 * filled with. Comments are exposed as a flag and as one newline-joined string. Selection state
 * sets the row's background colour. The opening timestamp is parsed from text against a short list
 * of formats, reporting each failed attempt to App Center.
 */
using Sollalin.ViewModels;
using System;
using System.Globalization;
using Sollalin.General;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Sollalin.Resources;

namespace Sollalin.Models
{
    public class Ticket: ViewModel
    {
        public string close_notes { get; set; }
        public string closed_at {get; set;}
        public string custom_number_description { get; set; }
        public string description { get; set; }
        public string number {get; set;}
        public string opened_at {get; set;}
        public string short_description {get; set;}
        public string state {get; set;}
        public string stateColor { get; set; }
        public string[] comments { get; set; }

        /// <summary>
        /// False for both a null and an empty comments array, so callers need no null check of
        /// their own.
        /// </summary>
        public bool hasComments
        {
            get
            {
                if (comments == null)
                    return false;
                else
                    return (comments.Length > 0);
                
            }
        }
        /// <summary>
        /// Always a string: empty when there are no comments, otherwise one line per comment.
        /// </summary>
        public string commentAsString
        {
            get { return GetCommentAsString(); }
        }

        public string TranslatedState
        {
            get
            {
                string s = state;

                if (AppResources.TicketStateOpen.Equals(state))
                    s = AppResources.TicketStateOpen;
                else if (AppResources.TicketStateCancelled.Equals(state))
                    s = AppResources.TicketStateCancelled;
                else if (AppResources.TicketStateClosed.Equals(state))
                    s = AppResources.TicketStateClosed;
                else if (AppResources.TicketStateInProgress.Equals(state))
                    s = AppResources.TicketStateInProgress;

                return s;
            }
        }

        public string GetCommentAsString()
        {
            if (comments != null && comments.Length > 0)
            {
                return ConvertStringArrayToString(comments);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// AppendLine puts a line break after every element, including the last, so the result ends
        /// with a line break; a null element adds an empty line.
        /// </summary>
        private string ConvertStringArrayToString(string[] array)
        {
            // Concatenate all the elements into a StringBuilder.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (string value in array)
            {
                builder.AppendLine(value);
                
            }
            return builder.ToString();
        }

        bool _selected;

        public bool Selected
        {
            get => _selected;
            // Also signals BackgroundColor, because that property is derived from Selected and has
            // no setter to raise its own change.
            set
            {
                _selected = value;
                HandlePropertyChanged("Selected");
                HandlePropertyChanged("BackgroundColor");
            }
        }

        public Color BackgroundColor
        {
            get
            {
                if (Selected)
                    return Constants.YellowColor;
                else
                    return Color.White;
            }
        }

        /// <summary>
        /// Tried in this order: day-first with slashes, then year-first with dashes.
        /// </summary>
        string[] date_formats = {
                            "dd/MM/yyyy HH:mm:ss",
                            "yyyy-MM-dd HH:mm:ss"};

        /// <summary>
        /// Returns DateTime.MinValue when no format matches, so callers compare against it instead
        /// of catching an exception.
        /// </summary>
        public DateTime date_opened_on
        {
            get
            {
                int i = 0;


                // The attempt counter only bounds the loop, and i picks the format; both rise
                // together because i goes up once per failed attempt.
                for (int attempt = 0; attempt < date_formats.Length; attempt++)
                {
                    try
                    {
                        CultureInfo provider = CultureInfo.InvariantCulture;
                        // A null opened_at makes Trim throw, which the catch below handles like a
                        // failed parse, so the result ends up as MinValue.
                        DateTime mydate = DateTime.ParseExact(
                            opened_at.Trim(),
                            date_formats[i],
                            provider);
                        return mydate;
                    }
                    catch (Exception ex)
                    {
                        // Every failed format is reported, so a year-first value reports one error
                        // before the second format parses it.
                        Crashes.TrackError(ex);

                        i++;
                        if (i >= date_formats.Length)
                            return DateTime.MinValue;
                    }
                }

                return DateTime.MinValue;
            }
        }
    }
}
