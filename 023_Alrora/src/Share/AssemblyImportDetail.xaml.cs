/*
 * Code-behind for the AssemblyImportDetail user control, which only loads its XAML-defined layout
 * when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Alrora.Share
{
    /// <summary>
    /// Interaction logic for AssemblyImportDetail.xaml
    /// </summary>
    public partial class AssemblyImportDetail : UserControl
    {
        public AssemblyImportDetail()
        {
            InitializeComponent();
        }
    }
}
