using System.Collections.ObjectModel;

namespace Alrora.Device
{
    /// <summary>A named group of custom transform functions, as listed in the function picker.</summary>
    public class FunctionCategory
    {
        public string Category { get; set; }

        public ObservableCollection<CustomTransformFunction> Functions { get; } = new ObservableCollection<CustomTransformFunction>();
    }
}
