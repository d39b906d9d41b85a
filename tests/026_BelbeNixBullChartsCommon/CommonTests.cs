using System;
using System.ComponentModel;
using System.Drawing;
using BelbeNix.BullCharts.Common;
using BelbeNix.Utils;
using Xunit;

namespace Tests.BelbeNixBullChartsCommon
{
    public class CommonTests
    {
        // A font default is kept as text and read back through Defaults as the charts read it.
        [Fact]
        public void FontDefaultIsReadBackThroughDefaults()
        {
            FontInfo font = new FontInfo("Times New Roman", 11f, FontStyle.Bold | FontStyle.Underline);
            Defaults.SetCachedValue("CommonTests", Setting.Font, font);
            FontInfo read = (FontInfo)Defaults.GetDefault(@"Software\Tests", "CommonTests", Setting.Font, typeof(FontInfo), null);
            Assert.True(font.SameValue(read));
        }

        // Every price field has a display name that parses back to it, including the names
        // the scans and trade planner use (Last, the bar's own close, apart from Close).
        [Fact]
        public void EveryPriceFieldNameParsesBack()
        {
            foreach (PriceField field in Enum.GetValues(typeof(PriceField)))
                Assert.Equal(field, PriceFieldUtils.Parse(PriceFieldUtils.ToString(field)));
        }

        [Fact]
        public void SavedAlertEnumNamesParse()
        {
            Assert.Equal(AlertDataSource.EOD, EnumUtils.ParseAlertDataSource(AlertDataSource.Delayed.ToString()));
            Assert.Equal(AlertSetting.AlertEverytime, EnumUtils.ParseAlertSetting("Each"));
            Assert.Equal(">", EnumUtils.GetConditionSymbol(ConditionType.IsAbove));
        }

        class Row
        {
            public string Symbol { get; set; }
            public int Colour { get; set; }
        }

        // A grid header click sorts the list; with Shift (sortTwoColumns) the earlier column
        // stays the first key; an added row is put in its place.
        [Fact]
        public void ListSortsByOneThenTwoColumns()
        {
            SortableBindingList<Row> list = new SortableBindingList<Row>();
            list.Add(new Row { Symbol = "BHP", Colour = 2 });
            list.Add(new Row { Symbol = "ANZ", Colour = 1 });
            list.Add(new Row { Symbol = "CBA", Colour = 1 });
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(Row));
            IBindingList bound = list;

            bound.ApplySort(props["Colour"], ListSortDirection.Ascending);
            list.sortTwoColumns = true;
            bound.ApplySort(props["Symbol"], ListSortDirection.Descending);
            Assert.Equal(new[] { "CBA", "ANZ", "BHP" }, Symbols(list));

            list.sortTwoColumns = false;
            bound.ApplySort(props["Symbol"], ListSortDirection.Ascending);
            list.Add(new Row { Symbol = "AAA", Colour = 3 });
            list.ReSort();
            Assert.Equal(new[] { "AAA", "ANZ", "BHP", "CBA" }, Symbols(list));
        }

        static string[] Symbols(SortableBindingList<Row> list)
        {
            string[] s = new string[list.Count];
            for (int i = 0; i < s.Length; i++) s[i] = list[i].Symbol;
            return s;
        }
    }
}
