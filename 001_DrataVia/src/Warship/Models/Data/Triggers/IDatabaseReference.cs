/*
 * Read-only string Path and Reference pair for database triggers.
 */
namespace Warship.Models.Data.Triggers {
    public interface IDatabaseReference {
        string Path { get; }
        string Reference { get; }
    }
}
