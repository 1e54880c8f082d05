/*
 * Switches the current thread's culture and UI culture to one language and restores the earlier
 * pair on Dispose, which suits a using block. Region parts are dropped. Any failure falls back to
 * "en" and is kept in SetLanguageException rather than thrown.
 */
using System;
using System.Globalization;
using System.Threading;

namespace BelviLix.AutoDesign.Common.Utils {
    public class CultureSettings : IDisposable {
        private const string FallbackCulture = "en";

        public CultureInfo ActiveCulture { get; private set; }

        public CultureInfo ActiveUICulture { get; private set; }

        public CultureInfo PreviousCulture { get; private set; }

        public CultureInfo PreviousUICulture { get; private set; }

        public Exception SetLanguageException { get; private set; }

        public bool LocalizationFailed => SetLanguageException != null;

        /// <summary>Takes the culture by its name (the Connect plug-ins pass the CultureInfo).</summary>
        public CultureSettings(CultureInfo culture) : this(culture?.Name) {
        }

        public CultureSettings(string culture) {
            if (String.IsNullOrWhiteSpace(culture)) {
                // An empty name is recorded, not thrown; the previous cultures stay null, so
                // Dispose later changes nothing.
                SetLanguageException = new ArgumentNullException(nameof(culture));
                return;
            }

            // NOTE: Cache the current settings for later Dispose; we do not own those values anymore
            PreviousCulture = Thread.CurrentThread.CurrentCulture;
            PreviousUICulture = Thread.CurrentThread.CurrentUICulture;

            TrySetLanguage(culture);
        }

        public bool TrySetLanguage(string culture) {
            bool success = TrySetLanguage(culture, out Exception exception);
            // A success does not clear an exception recorded earlier, so LocalizationFailed stays
            // true once any attempt has failed.
            if (!success) SetLanguageException = exception;
            return success;
        }

        private bool TrySetLanguage(string culture, out Exception exception) {
            try {
                SetLanguage(culture);
                exception = null;
                return true;
            } catch (Exception ex) {
                exception = ex;
            }

            // Sits outside the catch, so after any failure the thread ends up on "en" and the
            // method returns false.
            SetLanguage(FallbackCulture);
            return false;
        }

        public void SetLanguage(string culture) {
            // Only the part before the first hyphen is used, so "de-DE" becomes the neutral
            // culture "de".
            if (culture.Contains("-")) culture = culture.Split('-')[0];
            SetLanguage(new CultureInfo(culture));
        }

        private void SetLanguage(CultureInfo culture) {
            Thread.CurrentThread.CurrentCulture = culture;
            ActiveCulture = culture;

            Thread.CurrentThread.CurrentUICulture = culture;
            ActiveUICulture = culture;
        }

        public void Dispose() {
            // Cultures belong to a thread, so this restores the thread that calls Dispose, which
            // must be the one the constructor changed.
            if (PreviousCulture != null &&
                PreviousUICulture != null) {
                Thread.CurrentThread.CurrentCulture = PreviousCulture;
                Thread.CurrentThread.CurrentUICulture = PreviousUICulture;
            }
        }
    }
}
