/*
 * Checks the app's value and multi-value converters by calling them directly through two helpers,
 * each with the invariant culture and an object target type, then asserting only on the object
 * returned. A second test sets a month-first culture on a pool thread and checks that a date-typed
 * data field still reads its dotted text day first and shows it again unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NorbeRio;
using WelsaNia.Converter;
using WelsaNia.Fonts;
using Xamarin.Forms;
using Xunit;

namespace WelsaNia.Tests
{
    /// <summary>
    /// The rules of the converters that the views' bindings rest on.
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// Every single-value converter below goes through here; only the grouping case passes a
        /// parameter.
        /// </summary>
        private static object Convert(IValueConverter converter, object value, object parameter = null) =>
            converter.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        /// <summary>
        /// The params array arrives as the binding's values, in the order written, with no
        /// parameter.
        /// </summary>
        private static object Convert(IMultiValueConverter converter, params object[] values) =>
            converter.Convert(values, typeof(object), null, CultureInfo.InvariantCulture);

        [Fact]
        public void ConvertersAnswerAsTheBindingsExpect()
        {
            Assert.Equal(false, Convert(new InverseBooleanConverter(), true));
            // Null counts as not true, so its inverse is true.
            Assert.Equal(true, Convert(new InverseBooleanConverter(), null));

            Assert.Equal(true, Convert(new IsNullBooleanConverter(), null));
            Assert.Equal(true, Convert(new IsNotNullBooleanConverter(), new object()));

            // Shown only when the text is there (captions, help texts, messages)...
            Assert.Equal(true, Convert(new StringIsNullBooleanConverter(), "Caption"));
            // An empty string counts as missing, just like null.
            Assert.Equal(false, Convert(new StringIsNullBooleanConverter(), ""));
            // ...and its opposite for what stands in when a text is missing.
            Assert.Equal(true, Convert(new StringIsNotNullBooleanConverter(), null));
            Assert.Equal(false, Convert(new StringIsNotNullBooleanConverter(), "Title"));

            Assert.Equal(true, Convert(new IsZeroConverter(), 0));
            Assert.Equal(false, Convert(new IsZeroConverter(), 2));

            Assert.Equal(true, Convert(new AnyFalseConverter(), true, "x", false));
            // A non-bool value such as "x" does not count as false; only an actual false makes the
            // result true.
            Assert.Equal(false, Convert(new AnyFalseConverter(), true, "x"));

            var item = new object();
            // The same instance on both sides is equal; two separate plain objects are not.
            Assert.Equal(true, Convert(new IsEqualMultiConverter(), item, item));
            Assert.Equal(false, Convert(new IsEqualMultiConverter(), item, new object()));

            Assert.Equal(true, Convert(new IconIsNotNoneToBooleanConverter(), IconFontCode.Search));
            Assert.Equal(false, Convert(new IconIsNotNoneToBooleanConverter(), IconFontCode.None));

            Assert.Equal(FontAttributes.Bold, Convert(new BoolToBoldAttributeConverter(), true));

            var date = new DateTime(2026, 3, 4, 5, 6, 0);
            // For day 4, month 3, the date is day first with zero-padded, dotted parts; the time
            // converter appends zero-padded hours and minutes.
            Assert.Equal("04.03.2026", Convert(new DateDisplayConverter(), date));
            Assert.Equal("04.03.2026 05:06", Convert(new TimeDisplayConverter(), date));
            Assert.Equal("", Convert(new TimeDisplayConverter(), null));

            // A lowercase a comes back uppercase, and the doubled space yields no blank initial:
            // three words give two letters.
            Assert.Equal("AM", Convert(new AvatarTextConverter(), "anna  Muster Meier"));
            Assert.Equal("", Convert(new AvatarTextConverter(), null));

            var forms = new List<DashboardForm>
            {
                new DashboardForm { Name = "a", ButtonTitle = "Lohn" },
                new DashboardForm { Name = "b", ButtonTitle = "Konto" },
                new DashboardForm { Name = "c", ButtonTitle = "Lohn" },
            };
            // Groups keep the order in which each title first appears: Lohn, met at a, comes
            // before Konto, and c joins a's group.
            var groups = ((IEnumerable<IGrouping<string, DashboardForm>>)Convert(new DashboardFormConverter(), forms, "GroupByButtonTitle")).ToList();
            Assert.Equal(new[] { "Lohn", "Konto" }, groups.Select(g => g.Key));
            Assert.Equal(new[] { "a", "c" }, groups[0].Select(f => f.Name));
        }

        [Fact]
        public async Task ADateFieldReadsDayMonthYearInAMonthFirstCulture()
        {
            // The culture is set inside the task, so it stays out of the app's threads.
            await Task.Run(() =>
            {
                // The invariant culture puts the month first, so the March 5 result shows the
                // field reads the text day first.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                var field = new DataField { DataType = DataField.ValueType.Datum, Value = "05.03.2024" };
                Assert.Equal(new DateTime(2024, 3, 5), field.Value);
                // DisplayValue gives back the same day-first text, so the value survives a round
                // trip.
                Assert.Equal("05.03.2024", field.DisplayValue);
            });
        }
    }
}
