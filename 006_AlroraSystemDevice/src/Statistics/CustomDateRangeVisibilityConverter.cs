using System.Windows.Data;

namespace Alrora.SystemDevice.Statistics
{
    public partial class CustomDateRangeVisibilityConverter : IValueConverter
    {
    }
}
