/*
 * Byte parameter codes; Data takes the explicit value 245.
 */
namespace Warship.Runtime {
    public enum ParameterCode : byte {
        Data = 245
    }
}
