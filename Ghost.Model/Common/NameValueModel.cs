/*
 * Holds an id, a name, a value and a mask. AllowHtml lets Value carry HTML past MVC request
 * validation.
 */
using System.Web.Mvc;

namespace Ghost.Model.Common
{
    public class NameValueModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        [AllowHtmlAttribute]
        public string Value { get; set; }
        public string Mask { get; set; }
    }
}
