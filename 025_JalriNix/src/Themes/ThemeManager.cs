using System;
using System.Collections.Generic;
using System.Windows;

namespace FT.Resources.Themes
{
    /// <summary>
    /// The named themes (resource dictionaries) the program can switch to; HomePage switches to
    /// "bramedex" for the Tibetan-doctor business when a theme of that name is registered (none is by
    /// default). SetTheme adds a theme's dictionary to the application's merged dictionaries in place
    /// of the one it added before.
    /// </summary>
    public class ThemeManager
    {
        private static readonly ThemeManager instance = new ThemeManager();
        private ResourceDictionary current;

        public static ThemeManager Instance
        {
            get { return instance; }
        }

        public ThemeDictionary Themes { get; } = new ThemeDictionary();

        public void SetTheme(Uri source)
        {
            if (source == null || Application.Current == null)
                return;
            ResourceDictionary dict = new ResourceDictionary();
            dict.Source = source;
            var merged = Application.Current.Resources.MergedDictionaries;
            if (current != null)
                merged.Remove(current);
            merged.Add(dict);
            current = dict;
        }

        /// <summary>Theme sources by name; a name not registered gives null.</summary>
        public class ThemeDictionary : Dictionary<string, Uri>
        {
            public new Uri this[string name]
            {
                get { Uri source; TryGetValue(name, out source); return source; }
            }
        }
    }
}
