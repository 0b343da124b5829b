/*
 * Keeps an observable list of named URLs, each with an enabled switch, and converts the whole list
 * to and from one string for storage. Add and Remove edit the list, UrlsAsString writes the list
 * or appends parsed entries to it, and SetupUrlItem raises change notification when its Enable
 * value is set.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace XUtils.Setup
{
    class SetupUrlsUtils
    {
        /// <summary>
        /// Added items are disabled unless enable is passed, unlike a bare SetupUrlItem, whose
        /// Enable starts true.
        /// </summary>
        public void Add(Boolean enable = false, String name = "---", String url = "-----")
        {
            Urls.Add(new SetupUrlItem()
            {
                Enable = enable,
                Name = name,
                Url = url,
            });
        }

        public void Remove(SetupUrlItem item)
        {
            // Removing an item that is not in the list leaves it unchanged; any exception is
            // swallowed.
            try { Urls.Remove(item); }
            catch { }
        }
        /// <summary>
        /// Entries are joined by "||" and fields by "|" in Url, Name, Enable order: two items give
        /// "u1|n1|True||u2|n2|False". An empty list gives an empty string.
        /// </summary>
        public String UrlsAsString
        {
            get 
            {
                if (Urls.Count == 0) { return String.Empty; }
                StringBuilder sb = new StringBuilder();
                foreach (SetupUrlItem item in Urls)
                {
                    if (sb.Length > 0) { sb.Append("||"); }
                    sb.Append(item.Url).Append("|").Append(item.Name).Append("|")
                            .Append(item.Enable.ToString());
                }
                return sb.ToString();
            }
            set
            {
                // Setting appends to Urls without clearing it. An entry is kept only if it splits
                // into exactly three parts and the third parses as a Boolean, so "u|n|True||x|y"
                // adds one item and skips "x|y".
                if (!String.IsNullOrWhiteSpace(value))
                {
                    String[] strings = value.Split("||");
                    if (strings != null && strings.Length > 0)
                        foreach (String entry in strings)
                        {
                            String[] parts = entry.Split("|");
                            if (parts.Length == 3)
                                try
                                {
                                    Urls.Add(new SetupUrlItem()
                                    {
                                        Url = parts[0],
                                        Name = parts[1],
                                        Enable = Boolean.Parse(parts[2]),
                                    });
                                }
                                catch { }
                        }
                }
            }
        }
        public ObservableCollection<SetupUrlItem> Urls { get; set; } = new ObservableCollection<SetupUrlItem>();
    }

    class SetupUrlItem: INotifyPropertyChanged {
        public String Name { get; set; }
        public String Url { get; set; }

        private Boolean enable = true;
        public Boolean Enable { 
            get { return enable; }
            set {
                enable = value;
                OnPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the Enable setter reports
        /// "Enable". It reports on every set, even when the value is unchanged.
        /// </summary>
        public void OnPropertyChanged( [CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
