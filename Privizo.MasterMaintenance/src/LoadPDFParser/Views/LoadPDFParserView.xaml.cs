/*
 * WPF user control code-behind that only loads its XAML-defined layout and adds no behavior of its
 * own.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadPDFParser.Views
{
    /// <summary>
    /// LoadPDFParserView.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class LoadPDFParserView : UserControl
    {
        public LoadPDFParserView()
        {
            // Builds the XAML-defined content; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
