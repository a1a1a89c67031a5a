/*
 * Declares a client settings class with no fields or methods.
 */
namespace Common.Client
{
    public class BackendSettings
    {
        
    }
}
