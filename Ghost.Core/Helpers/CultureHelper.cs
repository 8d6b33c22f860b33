using System.Globalization;
using System.Threading;
using System.Web;
using Ghost.Core.Resources;

namespace Ghost.Core.Helpers
{
    /// <summary>
    /// Provides helper methods and properties for managing application culture settings, including retrieving localized
    /// resources and determining the current culture based on user preferences.
    /// </summary>
    /// <remarks>Use CultureHelper to apply culture-specific formatting, retrieve localized strings, and manage
    /// culture information in applications that support internationalization. The class is designed to work with ASP.NET
    /// applications, leveraging cookies and culture info for user experience customization. All members are static,
    /// making CultureHelper suitable for use throughout the application lifecycle without instantiation.</remarks>
    public static class CultureHelper
    {
        public static bool IsExecuted = false;

        /// <summary>
        /// Gets or sets a value indicating whether the application should use the system's culture settings instead of
        /// applying a custom culture.
        /// </summary>
        /// <remarks>Setting this property to <see langword="true"/> causes the application to adopt the
        /// current operating system's culture for formatting dates, numbers, and other locale-specific values.
        /// Setting it to <see langword="false"/> allows the application to apply its own culture settings, which can be
        /// useful for scenarios requiring consistent formatting across different environments. The default value is
        /// <see langword="true"/>.</remarks>
        public static bool UseSystemCulture = true;
        public static string NumberDecimalSeparator = ".";
        public static string NumberGroupSeparator = ",";

        public static void ApplyCulture()
        {
            // Get the current culture
            if (!UseSystemCulture)
            {
                var culture = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);

                // Set the decimal separator for the current culture
                culture.NumberFormat.NumberDecimalSeparator = NumberDecimalSeparator;
                culture.NumberFormat.NumberGroupSeparator = NumberGroupSeparator;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Retrieves the value of a resource string for the current application language and culture.
        /// </summary>
        /// <remarks>The method determines the active language mode from HTTP context and culture cookies
        /// to select the appropriate localized resource. If the requested resource is not found in the specified
        /// culture, the default resource value is returned.</remarks>
        /// <param name="name">The name of the resource string to retrieve. Cannot be null.</param>
        /// <returns>The localized value of the specified resource string for the current culture. Returns null if the resource is
        /// not found.</returns>
        public static string GetCurrentCultureResourceValueByName(string name)
        {
            string languageMode = "tr";
            if (HttpContext.Current != null) // Null control for bypass of constructor ReferenceException
            {
                var cookie = HttpContext.Current.Request.Cookies.Get("language-mode");

                if (cookie != null && cookie.Value != null)
                    languageMode = cookie.Value;
            }

            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(languageMode);
            }
            catch (CultureNotFoundException)
            {
                // A cookie value that names no culture falls back to the default language.
                culture = CultureInfo.GetCultureInfo("tr");
            }

            return Resources.Resources.ResourceManager.GetString(name, culture);
        }

        public static string GetCurrentLanguageMode(HttpCookie cookie)
        {
            var languageMode = "tr";
            if (cookie != null && cookie.Value != null)
                languageMode = cookie.Value;
            return languageMode;
        }
    }
}
