using System;
using System.Diagnostics;
using System.Linq;
using Xamarin.Forms;

namespace IXRAREX.Common
{
    /// <summary>
    /// Společné funkce: uložená konfigurace, kontrola zadaných čísel, čtení odpovědi SQL rozhraní
    /// a zobrazení upozornění.
    /// </summary>
    public static class CommonFunc
    {
        #region konfigurace
        /// <summary>
        /// Reads a stored setting from Application.Properties; a key that was never saved gives
        /// the default.
        /// </summary>
        public static string GetConfig(string key, string defaultValue)
        {
            if (Application.Current != null && Application.Current.Properties.TryGetValue(key, out object value) && value != null)
            {
                return value.ToString();
            }
            return defaultValue;
        }

        /// <summary>
        /// Stores a setting and saves the properties, so it survives a restart of the app.
        /// </summary>
        public static void SetConfig(string key, string value)
        {
            if (Application.Current == null) { return; }
            Application.Current.Properties[key] = value;
            _ = Application.Current.SavePropertiesAsync();
        }
        #endregion konfigurace

        /// <summary>
        /// True when the text is not empty and holds only digits and the allowed characters.
        /// </summary>
        public static bool CheckNumberInString(string text, char[] allowedChars)
        {
            if (string.IsNullOrEmpty(text)) { return false; }
            return text.All(c => char.IsDigit(c) || allowedChars.Contains(c));
        }

        #region SQL
        /// <summary>
        /// Columns of the n-th RECORD line (from 0) of an SQL interface answer, ';'-separated;
        /// "" when there is no such record.
        /// </summary>
        public static string RecordFromSQLString(string sqlAnswer, int recordNo)
        {
            int counter = 0;
            foreach (string line in (sqlAnswer ?? "").Split('\n'))
            {
                string record = line.TrimEnd('\r');
                if (record.StartsWith("RECORD"))
                {
                    if (counter == recordNo)
                    {
                        int separator = record.IndexOf(';');
                        return separator < 0 ? "" : record.Substring(separator + 1);
                    }
                    counter++;
                }
            }
            return "";
        }
        #endregion SQL

        /// <summary>
        /// Upozornění na aktuální stránce aplikace.
        /// </summary>
        public static async void ShowAlert(string title, string message, string button)
        {
            try
            {
                await Application.Current.MainPage.DisplayAlert(title, message, button);
            }
            catch (Exception e)
            {
                Debug.WriteLine($"{DateTime.Now}: ...{e.Message} - ShowAlert");
            }
        }
    }
}
