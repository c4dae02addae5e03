/*
 * Fills a data grid inside a popup with fixed unit-price rows for reinforcing steel bars, and lets
 * a button show or hide that popup. The constructor builds the rows once and hands the list to the
 * grid. Each click then only flips the popup's open state and leaves the rows untouched.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Privizo.Function.Common.View
{
    public partial class CodeInputControl : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first, because CtlLowerDataGrid is only assigned once the
        /// markup is loaded; setting ItemsSource before it would dereference null.
        /// </summary>
        public CodeInputControl()
        {
            InitializeComponent();
            List<PopupData> sample = new List<PopupData>();
            sample.Add(new PopupData() { Code = "Z001102003", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D41", Unit = "t", UnitPrice = "63,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102008", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD295A D10", Unit = "t", UnitPrice = "59,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102009", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD295A D13", Unit = "t", UnitPrice = "57,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102019", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D13", Unit = "t", UnitPrice = "59,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102020", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D16～25", Unit = "t", UnitPrice = "57,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102021", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D29～32", Unit = "t", UnitPrice = "58,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102022", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D41", Unit = "t", UnitPrice = "63,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            // These three rows repeat the first row's values exactly, so the grid shows four
            // identical entries; nothing here filters by Code.
            sample.Add(new PopupData() { Code = "Z001102003", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D41", Unit = "t", UnitPrice = "63,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102003", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D41", Unit = "t", UnitPrice = "63,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            sample.Add(new PopupData() { Code = "Z001102003", PopupName = "鉄筋コンクリート用棒鋼", Standard = "SD345 D41", Unit = "t", UnitPrice = "63,000", UpdateDate = "2018/01/31", ImageSrc = "images/CodeInputIcon/BasicUnitPriceDisplay.png" });
            // A plain List raises no change notifications, so adding to it later would not refresh
            // the grid unless ItemsSource is assigned again.
            CtlLowerDataGrid.ItemsSource = sample;
        }

        /// <summary>
        /// Each click inverts IsOpen, so closed becomes open and open becomes closed, and two
        /// clicks return the popup to where it started.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.popup1.IsOpen = !this.popup1.IsOpen;
        }

        /// <summary>
        /// Describes one grid row, and every field, including price and date, is kept as display
        /// text.
        /// </summary>
        public class PopupData
        {
            public string ImageSrc { get; set; }
            public string Code { get; set; }
            public string PopupName { get; set; }
            public string Standard { get; set; }
            public string Unit { get; set; }
            /// <summary>
            /// Stored already formatted, for example "63,000", so sorting by this column compares
            /// text rather than numbers.
            /// </summary>
            public string UnitPrice { get; set; }
            public string UpdateDate { get; set; }
        }
    }
}
