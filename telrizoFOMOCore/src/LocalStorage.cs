/*
 * Typed settings over the ILocalStorageProvider from DI. Each property uses its own name as its
 * key and supplies a default that is returned when nothing is stored. Every get and set goes to
 * the provider, with no in-memory copy.
 */
using System;

namespace telrizo.FOMO.Core
{
    public class LocalStorage
    {
        /// <summary>
        /// Mutable default for Port, used only while no Port value is stored.
        /// </summary>
        public static int DefaultPort = 2792;
        public static T Get<T>(string key, T dflt = default(T))
        {
            return DI.Resolve<ILocalStorageProvider>().Get(key, dflt);
        }
        /// <summary>
        /// With MsgPackCacher as the provider, a null value is not stored, and the previous value
        /// stays.
        /// </summary>
        public static void AddOrUpdate(string key, object val)
        {
            DI.Resolve<ILocalStorageProvider>().AddOrUpdate(key, val);
        }
        public static string StoredUsername
        {
            get { return Get(nameof(StoredUsername), string.Empty); }
            set { AddOrUpdate(nameof(StoredUsername), value); }
        }
        public static long StoredUserID
        {
            // -1 is both the default and the value written at logout, so an unset ID reads the
            // same as a logged-out one.
            get { return Get(nameof(StoredUserID), -1L); }
            set { AddOrUpdate(nameof(StoredUserID), value); }
        }

        public static string CredentialID
        {
            get { return Get(nameof(CredentialID), string.Empty); }
            set { AddOrUpdate(nameof(CredentialID), value); }
        }

        public static bool Mute
        {
            get { return Get(nameof(Mute), false); }
            set { AddOrUpdate(nameof(Mute), value); }
        }

        public static bool Debug
        {
            get { return Get(nameof(Debug), false); }
            set { AddOrUpdate(nameof(Debug), value); }
        }

        public static int Port
        {
            get => Get(nameof(Port), DefaultPort);
            set => AddOrUpdate(nameof(Port), value);
        }
        /// <summary>
        /// These DateTime settings read as default(DateTime) until they are first written.
        /// </summary>
        public static DateTime LastestBotReportTime
        {
            get => Get(nameof(LastestBotReportTime), default(DateTime));
            set => AddOrUpdate(nameof(LastestBotReportTime), value);
        }

        public static DateTime LastGetVideos
        {
            get => Get(nameof(LastGetVideos), default(DateTime));
            set => AddOrUpdate(nameof(LastGetVideos), value);
        }
        public static DateTime LastGetNewsListing
        {
            get => Get(nameof(LastGetNewsListing), default(DateTime));
            set => AddOrUpdate(nameof(LastGetNewsListing), value);
        }
    }
}
