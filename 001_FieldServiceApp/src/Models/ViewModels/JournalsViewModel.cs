/*
 * Backs the journal history view, where each row is a dictionary keyed by column name and a header
 * row, whose keys and values are both the column names, sits last. Setting FilterText reruns
 * BindHistory, which filters from an unfiltered snapshot rather than from the previous result and
 * then appends the header again. Setting DeleteFieldCommand to a non-empty record id passes it to
 * ClickToDeleteRecord. BuildHistoryList turns a header-first table of strings into rows ordered by
 * JournalSessionId, and IsEditable maps a status string to whether editing is allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using FieldServiceApp.Helpers;
using FieldServiceApp.Helpers.Swagger.Model;
using Xamarin.Forms;

namespace FieldServiceApp.Models.ViewModels
{
    public partial class JournalsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        #region COMMANDS
        public Command HandleHistoryToggle
        {
            set;
            get;
        }

        public Command ClosingHistory
        {
            set;
            get;
        }

        /// <summary>
        /// The setter stores the value and then calls ClickToDeleteRecord for any non-null,
        /// non-empty id. It has no equality check, so setting the same id again calls it again.
        /// </summary>
        public string DeleteFieldCommand
        {
            set
            {
                _deleteFieldCommand = value;
                if (!string.IsNullOrEmpty(value))
                    ClickToDeleteRecord(value);
            }

            get
            {
                return _deleteFieldCommand;
            }
        }

        #endregion

        #region PRIVATE VALUES

        private bool _loadingIndicator;
        private bool _successfullyLoaded;
        private string _filterText;
        private string _readOnlyFcmMessage;
        private bool _readOnlyMessageVisible;
        private string _deleteFieldCommand;
        private List<Dictionary<string, string>> _jnlFieldRows; // the rows before any filter, header last
        private List<Dictionary<string, string>> _jnlFilteredRows; // the list the last filter made

        #endregion

        #region PUBLIC VALUES
        public bool LoadingIndicator
        {
            set
            {
                if (_loadingIndicator != value)
                {
                    _loadingIndicator = value;
                    OnPropertyChanged("LoadingIndicator");
                }
            }
            get
            {
                return _loadingIndicator;
            }
        }

        public bool SuccessfullyLoaded
        {
            set
            {
                if (_successfullyLoaded != value)
                {
                    _successfullyLoaded = value;
                    OnPropertyChanged("SuccessfullyLoaded");
                }
            }
            get
            {
                return _successfullyLoaded;
            }
        }

        /// <summary>
        /// Because of the equality check, setting the same text twice does not rerun BindHistory.
        /// </summary>
        public string FilterText
        {
            set
            {
                if (_filterText != value)
                {
                    _filterText = value;
                    OnPropertyChanged("FilterText");
                    BindHistory(_filterText);
                }
            }
            get
            {
                return _filterText;
            }
        }

        public List<Dictionary<string, string>> JnlFieldDictionary { set; get; }

        public List<JnlHeader> JnlHeaderCollection { set; get; }

        public bool ReadOnlyMessageVisible
        {
            set
            {
                if (_readOnlyMessageVisible != value)
                {
                    _readOnlyMessageVisible = value;
                    OnPropertyChanged("ReadOnlyMessageVisible");
                }
            }
            get
            {
                return _readOnlyMessageVisible;
            }
        }

        public string ReadOnlyFcmMessage
        {
            set
            {
                if (_readOnlyFcmMessage != value)
                {
                    _readOnlyFcmMessage = value;
                    OnPropertyChanged("ReadOnlyFcmMessage");
                }
            }
            get
            {
                return _readOnlyFcmMessage;
            }
        }
        #endregion


        private void ClickToDeleteRecord(string jnlRecId)
        {
        }

        /// <summary>
        /// filterText must not be null, because string.Contains throws on null, and an empty string
        /// matches every row. Matching is case-sensitive and ordinal, and a row missing any of the
        /// seven keys makes the lookup throw. Example: rows A (JournalNo "12"), B (JournalNo "34")
        /// and header H with filter "3" give the copy [A, B, H]. H is dropped, and A is removed if
        /// no other column holds "3", which leaves [B]. A new header is then appended, giving [B,
        /// H'].
        /// </summary>
        private void BindHistory(string filterText)
        {
            // A list that is not the one the last filter produced counts as new data and is
            // snapshotted. Without this, each later filter would narrow an already filtered list.
            if (JnlFieldDictionary != _jnlFilteredRows)
                _jnlFieldRows = new List<Dictionary<string, string>>(JnlFieldDictionary);
            JnlFieldDictionary = _jnlFilteredRows = new List<Dictionary<string, string>>(_jnlFieldRows); // filter all rows, not the last filter's
            // This assumes the header is last. On an empty snapshot, Count - 1 is -1 and RemoveAt
            // throws.
            JnlFieldDictionary.RemoveAt(JnlFieldDictionary.Count - 1); // remove header

            JnlFieldDictionary.RemoveAll(p =>
            !p["JournalNo"].Contains(filterText) &&
            !p["JournalField"].Contains(filterText) &&
            !p["OldContent"].Contains(filterText) &&
            !p["NewContent"].Contains(filterText) &&
            !p["Note"].Contains(filterText) &&
            !p["JournalCreatedBy"].Contains(filterText) &&
            !p["JournalCreatedDateTime"].Contains(filterText));


            JnlFieldDictionary.Add(JnlHeaderCollection.Select(p => p.Name).ToList().ToDictionary(x => x, x => x)); // add header back again
        }

        

        /// <summary>
        /// jnlFieldList[0] supplies the column names and each later list is one row, so an empty
        /// input throws on the index. Zip pairs values by position and stops at the shorter list,
        /// and duplicate names make ToDictionary throw. Rows sort by JournalSessionId as a number,
        /// so "10" follows "9", and a non-numeric id throws. The result holds no header row.
        /// </summary>
        private List<Dictionary<string, string>> BuildHistoryList(List<List<string>> jnlFieldList)
        {
            IEnumerable<string> header = jnlFieldList[0];

            var details = jnlFieldList.Where((val, idx) => { return idx > 0; });

            return (from values in details
                    let row = header.Zip(values, (key, value) => new { key, value }).ToDictionary(item => item.key, item => item.value)
                    orderby Convert.ToInt64(row["JournalSessionId"]) ascending
                    select row).ToList();
        }

        /// <summary>
        /// A journal is editable when status is not delivered, completed, canceled or waiting customer confirmation
        /// </summary>
        /// <param name="readOnlyState"></param>
        /// <returns></returns>
        private bool IsEditable(string readOnlyState)
        {
            // Each check is a whole-string match that ignores case, so only these four exact
            // values disable editing. Null or any other status returns true.
            bool result = true;

            if (string.Equals(
                readOnlyState,
                "Delivered",
                StringComparison.OrdinalIgnoreCase))
                result = false;

            if (string.Equals(
                readOnlyState,
                "Complete",
                StringComparison.OrdinalIgnoreCase))
                result = false;

            if (string.Equals(
                readOnlyState,
                "Cancel",
                StringComparison.OrdinalIgnoreCase))
                result = false;

            if (string.Equals(
                readOnlyState,
                "Waiting Customer Confirmation",
                StringComparison.OrdinalIgnoreCase))
                result = false;

            return result;
        }
    }

    public class JnlHeader
    {
        public string Name { set; get; }
    }
}
