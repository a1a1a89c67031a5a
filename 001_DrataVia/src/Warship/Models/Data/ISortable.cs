/*
 * Exposes a settable int Sort key for ordering items.
 */
namespace Warship.Models.Data {
    public interface ISortable {
        int Sort { get; set; }
    }
}
