/*
 * Settable data holder for one parameter's name, mode and type.
 */
namespace Alrora.EdmGenerator
{
    public class FunctionParameterWrapper
    {
        public string Name { get; set; }
        public string Mode { get; set; }
        public string BaseTypeName { get; set; }
    }
}
