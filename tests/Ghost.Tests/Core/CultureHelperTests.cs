/*
 * Reads resource strings through CultureHelper under each way the culture is chosen. With no
 * current HttpContext, or with a language-mode cookie value that names no culture, the Turkish
 * text is returned; the cookie value "en" gives English. The tests set the static
 * HttpContext.Current and reset it afterwards so that the culture does not leak into other tests.
 */
using System.IO;
using System.Web;
using Ghost.Core.Helpers;
using Xunit;

namespace Ghost.Tests.Core
{
    public class CultureHelperTests
    {
        [Fact]
        public void WithoutHttpContext_GivesTurkish()
        {
            HttpContext.Current = null;

            // The UpdateSuccess text holds a {0} placeholder, and here it is filled with the
            // Turkish resource named "Robot".
            Assert.Equal("Robot başarıyla güncellendi.",
                string.Format(CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"), CultureHelper.GetCurrentCultureResourceValueByName("Robot")));
        }

        [Fact]
        public void LanguageModeCookie_En_GivesEnglish()
        {
            // A request built in memory lets a cookie be attached without a web server.
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            context.Request.Cookies.Add(new HttpCookie("language-mode", "en"));
            HttpContext.Current = context;
            try
            {
                // The resource holds two placeholders: {0} takes the scenario name and {1} the
                // robot name.
                Assert.Equal("Scenario Daily started on robot R1.",
                    string.Format(CultureHelper.GetCurrentCultureResourceValueByName("SuccessTriggeredScenarioMessage"), "Daily", "R1"));
            }
            finally
            {
                // The reset sits in finally, so a failed assertion cannot leave the English
                // context set for later tests.
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void LanguageModeCookie_NotACulture_GivesTurkish()
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            context.Request.Cookies.Add(new HttpCookie("language-mode", "turkish"));
            HttpContext.Current = context;
            try
            {
                // The raw text with its placeholder is checked, showing the fallback to Turkish.
                Assert.Equal("{0} başarıyla güncellendi.", CultureHelper.GetCurrentCultureResourceValueByName("UpdateSuccess"));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }
    }
}
