/*
 * Keeps the reference currency code in the app's default Android shared preferences, and reads it
 * back as "EUR" until a value is saved. Settings exposes the DivisaRiferimento property and builds
 * a single SettingsHelper the first time it is used. The helper maps each value's .NET type code
 * to the matching typed getter or editor put call. A set stages the value with the editor and then
 * commits it. Every read, staged write and commit runs under the helper's lock.
 */
using System;

using Android.App;
using Android.Content;
using Android.Preferences;

namespace Valute.Droid.Helpers
{
    public static class Settings
    {
        private static SettingsHelper appSettings;

        /// <summary>
        /// Created on the first use of any setting, which is also when the preferences and editor
        /// are opened; later accesses reuse this one instance.
        /// </summary>
        private static SettingsHelper AppSettings => appSettings ?? (appSettings = new SettingsHelper());

        #region Setting Constants

        public const string DivisaRiferimentoKey = "DivisaRiferimento";
        public static readonly string DivisaRiferimentoDefault = "EUR";

        #endregion


        public static string DivisaRiferimento
        {
            // Goes through the string branch of the helper, so when nothing is stored under the
            // key the getter returns "EUR".
            get => AppSettings.GetValueOrDefault(DivisaRiferimentoKey, DivisaRiferimentoDefault);
            set
            {
                // AddOrUpdateValue returns true on every path, so each assignment is committed
                // straight away; a null value throws before anything is staged because the helper
                // calls GetType on it.
                if (AppSettings.AddOrUpdateValue(DivisaRiferimentoKey, value))
                    AppSettings.Save();
            }
        }

        private class SettingsHelper
        {
            public static ISharedPreferences SharedPreferences { get; set; }

            private static ISharedPreferencesEditor SharedPreferencesEditor { get; set; }

            private readonly object locker = new object();

            public SettingsHelper()
            {
                SharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
                // One editor is kept for the life of the process; puts accumulate in it until Save
                // commits them.
                SharedPreferencesEditor = SharedPreferences.Edit();
            }

            public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
            {
                lock (locker)
                {
                    // Unwrapping Nullable lets a type such as int? read through the same branch as
                    // int.
                    Type type = typeof(T);
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        type = Nullable.GetUnderlyingType(type);

                    object value = null;
                    switch (Type.GetTypeCode(type))
                    {
                        case TypeCode.Boolean:
                            value = SharedPreferences.GetBoolean(key, Convert.ToBoolean(defaultValue));
                            break;
                        case TypeCode.Int64:
                            value = SharedPreferences.GetLong(key, Convert.ToInt64(defaultValue));
                            break;
                        case TypeCode.String:
                            value = SharedPreferences.GetString(key, Convert.ToString(defaultValue));
                            break;
                        case TypeCode.Int32:
                            value = SharedPreferences.GetInt(key, Convert.ToInt32(defaultValue));
                            break;
                        case TypeCode.Single:
                            value = SharedPreferences.GetFloat(key, Convert.ToSingle(defaultValue));
                            break;
                        // DateTime is stored as ticks in a long, with -1 as the marker for a
                        // missing key; an absent key returns the supplied default, while stored
                        // ticks of 0 come back as DateTime.MinValue.
                        case TypeCode.DateTime:
                            long ticks = SharedPreferences.GetLong(key, -1L);
                            if (ticks == -1L)
                                value = defaultValue;
                            else
                                value = new DateTime(ticks);
                            break;
                    }

                    // Types outside the listed codes, such as double or decimal, leave value null
                    // and fall back to the default without reading the store.
                    return value != null ? (T)value : defaultValue;
                }
            }

            public bool AddOrUpdateValue(string key, object value)
            {
                lock (locker)
                {
                    Type type = value.GetType();
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                        type = Nullable.GetUnderlyingType(type);

                    // Unlisted types stage nothing yet still report true.
                    switch (Type.GetTypeCode(type))
                    {
                        case TypeCode.Boolean:
                            SharedPreferencesEditor.PutBoolean(key, Convert.ToBoolean(value));
                            break;
                        case TypeCode.Int64:
                            SharedPreferencesEditor.PutLong(key, Convert.ToInt64(value));
                            break;
                        case TypeCode.String:
                            SharedPreferencesEditor.PutString(key, Convert.ToString(value));
                            break;
                        case TypeCode.Int32:
                            SharedPreferencesEditor.PutInt(key, Convert.ToInt32(value));
                            break;
                        case TypeCode.Single:
                            SharedPreferencesEditor.PutFloat(key, Convert.ToSingle(value));
                            break;
                        case TypeCode.DateTime:
                            SharedPreferencesEditor.PutLong(key, ((DateTime)value).Ticks);
                            break;
                    }
                }
                return true;
            }

            public void Save()
            {
                lock (locker)
                {
                    // Commit writes the staged edits synchronously on the calling thread.
                    SharedPreferencesEditor.Commit();
                }
            }
        }
    }
}
