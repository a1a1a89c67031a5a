/*
 * Product kinds with explicit values: consumable 0, non-consumable 1, subscription 2.
 */
namespace Warship.Models.Prices {
    public enum ProductType {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2
    }
}
