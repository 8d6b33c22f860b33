/*
 * Parses each of the five cron fields into a list of items, one per comma-separated part, each
 * holding a from-to range, a step and a flag for "*" or "?". GetDescription then builds phrases
 * from those items. A single minute with only single hours becomes a list of clock times;
 * otherwise minute and hour are described apart. Each remaining field that is not a plain "*" adds
 * a phrase in the chosen language, and the phrases are joined with commas.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ghost.Core.Helpers
{
    /// <summary>
    /// Options of ExpressionDescriptor.GetDescription.
    /// </summary>
    public class Options
    {
        /// <summary>
        /// "tr" gives a Turkish description; anything else English.
        /// </summary>
        public string Locale { get; set; }
    }

    /// <summary>
    /// Turns a five-field cron expression (minute hour day-of-month month day-of-week) into a
    /// readable Turkish or English text. Fields may hold *, lists (1,5), ranges (1-5), steps
    /// (*/15, 5/10, 1-30/5) and month/day names (JAN, MON). Throws FormatException otherwise.
    /// </summary>
    public static class ExpressionDescriptor
    {
        /// <summary>
        /// Indexes of the fields in the expression; they also index Min, Max and the phrase arrays.
        /// </summary>
        private const int Minute = 0, Hour = 1, DayOfMonth = 2, Month = 3, DayOfWeek = 4;

        /// <summary>
        /// Bounds per field, in field order; day of week allows 0 to 7, and Value maps 7 back to
        /// Sunday.
        /// </summary>
        private static readonly int[] Min = { 0, 0, 1, 1, 0 };
        private static readonly int[] Max = { 59, 23, 31, 12, 7 };

        /// <summary>
        /// Upper-case names accepted by ParseValue: a month name gives its index plus one (JAN is
        /// 1), a day name its index (SUN is 0).
        /// </summary>
        private static readonly string[] MonthKeys = { "JAN", "FEB", "MAR", "APR", "MAY", "JUN", "JUL", "AUG", "SEP", "OCT", "NOV", "DEC" };
        private static readonly string[] DayKeys = { "SUN", "MON", "TUE", "WED", "THU", "FRI", "SAT" };

        private static readonly string[] MonthsEn = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        private static readonly string[] MonthsTr = { "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık" };
        private static readonly string[] DaysEn = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        private static readonly string[] DaysTr = { "Pazar", "Pazartesi", "Salı", "Çarşamba", "Perşembe", "Cuma", "Cumartesi" };

        // {0}: the values; singular, plural and step forms per field.
        private static readonly string[] SingularEn = { "at minute {0} past the hour", "during hour {0}", "on day {0} of the month", "in {0}", "on {0}" };
        private static readonly string[] PluralEn = { "at minutes {0} past the hour", "during hours {0}", "on days {0} of the month", "in {0}", "on {0}" };
        /// <summary>
        /// Step forms take only the step; for a step over a range, Describe adds the plural form
        /// with the range after a comma.
        /// </summary>
        private static readonly string[] StepEn = { "every {0} minutes", "every {0} hours", "every {0} days", "every {0} months", "every {0} days of the week" };
        private static readonly string[] SingularTr = { "saatin {0}. dakikasında", "{0} saatinde", "ayın {0}. günü", "{0} ayında", "{0} günü" };
        private static readonly string[] PluralTr = { "saatin {0}. dakikalarında", "{0} saatlerinde", "ayın {0}. günleri", "{0} aylarında", "{0} günleri" };
        private static readonly string[] StepTr = { "her {0} dakikada bir", "her {0} saatte bir", "her {0} günde bir", "her {0} ayda bir", "haftanın her {0} gününde bir" };

        /// <summary>
        /// All marks "*" or "?", From and To bound the values, and a Step of 0 means no step.
        /// </summary>
        private class Item
        {
            public bool All;
            public int From;
            public int To;
            public int Step;
        }

        public static string GetDescription(string expression, Options options)
        {
            // Any locale starting with "tr" in any case, such as "tr-TR", selects Turkish; a null
            // options or locale gives English.
            var tr = options != null && options.Locale != null && options.Locale.StartsWith("tr", StringComparison.OrdinalIgnoreCase);
            // A null expression is treated as empty and fails the five-field check; runs of spaces
            // or tabs count as one separator.
            var fields = (expression ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length != 5)
                throw new FormatException("Cron ifadesi beş alandan oluşmalı: " + expression);

            var items = new List<Item>[5];
            // Fields are upper-cased so month and day names match in any case.
            for (var i = 0; i < 5; i++)
                items[i] = ParseField(fields[i].ToUpperInvariant(), i);

            var parts = new List<string>();
            var minutes = items[Minute];
            var hours = items[Hour];

            // Example: "0 9,17 * * *" has minute 0 and hours 9 and 17, all single values, so the
            // text is "At 09:00 and 17:00"; a range or step in either field takes the other
            // branch.
            if (IsSingle(minutes) && hours.All(IsSingleValue))
            {
                // Fixed time(s) of day: "At 09:00 and 17:00" / "Saat 09:00 ve 17:00"
                var times = hours.Select(h => h.From.ToString("00") + ":" + minutes[0].From.ToString("00")).ToList();
                parts.Add((tr ? "saat " : "at ") + Join(times, tr));
            }
            else
            {
                parts.Add(IsAny(minutes) ? (tr ? "her dakika" : "every minute") : Describe(minutes, Minute, tr));
                if (!IsAny(hours))
                    parts.Add(Describe(hours, Hour, tr));
            }

            for (var i = DayOfMonth; i <= DayOfWeek; i++)
            {
                if (!IsAny(items[i]))
                    parts.Add(Describe(items[i], i, tr));
            }

            var text = string.Join(", ", parts);
            // Both branches above add a phrase, so the text is never empty when its first
            // character is upper-cased.
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        private static List<Item> ParseField(string field, int unit)
        {
            var items = new List<Item>();
            foreach (var part in field.Split(','))
            {
                // An item starts with the whole range of the field, so "*" and a step on "*" keep
                // those bounds.
                var item = new Item { From = Min[unit], To = Max[unit] };
                var range = part;
                var slash = part.IndexOf('/');
                if (slash >= 0)
                {
                    if (!int.TryParse(part.Substring(slash + 1), out item.Step) || item.Step < 1)
                        throw new FormatException("Geçersiz adım: " + part);
                    range = part.Substring(0, slash);
                }

                if (range == "*" || range == "?")
                {
                    item.All = true;
                }
                else
                {
                    var dash = range.IndexOf('-');
                    // "1-30/5" gives From 1, To 30 and Step 5; each bound is checked by
                    // ParseValue.
                    item.From = ParseValue(dash >= 0 ? range.Substring(0, dash) : range, unit);
                    if (dash >= 0)
                        item.To = ParseValue(range.Substring(dash + 1), unit);
                    else if (item.Step == 0)
                        item.To = item.From; // a single value; "5/10" keeps To at the end of the field
                }

                if (item.All && item.Step == 1)
                    item.Step = 0;
                items.Add(item);
            }
            return items;
        }

        private static int ParseValue(string text, int unit)
        {
            // Names are looked up only for month and day of week; elsewhere, and for an unknown
            // name, the text must be a number within the field's bounds.
            var names = unit == Month ? MonthKeys : unit == DayOfWeek ? DayKeys : null;
            var index = names == null ? -1 : Array.IndexOf(names, text);
            if (index >= 0)
                return unit == Month ? index + 1 : index;

            int value;
            if (!int.TryParse(text, out value) || value < Min[unit] || value > Max[unit])
                throw new FormatException("Geçersiz cron değeri: " + text);
            return value;
        }

        private static bool IsAny(List<Item> items)
        {
            return items.Count == 1 && items[0].All && items[0].Step == 0;
        }

        private static bool IsSingleValue(Item item)
        {
            // "1-1" also counts as a single value, while "5/10" does not because it has a step.
            return !item.All && item.Step == 0 && item.From == item.To;
        }

        private static bool IsSingle(List<Item> items)
        {
            return items.Count == 1 && IsSingleValue(items[0]);
        }

        private static string Describe(List<Item> items, int unit, bool tr)
        {
            // Example: "1-30/5" in the day-of-month field gives "every 5 days, on days 1-30 of the
            // month".
            if (items.Count == 1 && items[0].Step > 0)
            {
                var item = items[0];
                var text = string.Format((tr ? StepTr : StepEn)[unit], item.Step);
                if (!item.All)
                    text += ", " + string.Format((tr ? PluralTr : PluralEn)[unit], Value(item.From, unit, tr) + "-" + Value(item.To, unit, tr));
                return text;
            }

            // Lists are written back in cron form: "1-5,10" in hours gives the values "01-05" and
            // "10", so the phrase reads "during hours 01-05 and 10".
            var values = items.Select(p => p.All ? "*/" + p.Step
                : Value(p.From, unit, tr) + (p.From != p.To ? "-" + Value(p.To, unit, tr) : "") + (p.Step > 0 ? "/" + p.Step : "")).ToList();
            // Only one lone value takes the singular form, so "MON-FRI" in Turkish reads
            // "Pazartesi-Cuma günleri".
            var plural = items.Count > 1 || !IsSingleValue(items[0]);
            return string.Format((plural ? (tr ? PluralTr : PluralEn) : (tr ? SingularTr : SingularEn))[unit], Join(values, tr));
        }

        private static string Value(int value, int unit, bool tr)
        {
            // Hours are padded to two digits, months and days of the week shown by name, and
            // minutes and days of the month as plain numbers.
            switch (unit)
            {
                case Hour:
                    return value.ToString("00");
                case Month:
                    return (tr ? MonthsTr : MonthsEn)[value - 1];
                case DayOfWeek:
                    return (tr ? DaysTr : DaysEn)[value % 7];
                default:
                    return value.ToString();
            }
        }

        private static string Join(List<string> values, bool tr)
        {
            if (values.Count == 1)
                return values[0];
            // More than one value is joined with commas and the last one with "and" or "ve", for
            // example "1, 2 and 3".
            return string.Join(", ", values.Take(values.Count - 1)) + (tr ? " ve " : " and ") + values[values.Count - 1];
        }
    }
}
