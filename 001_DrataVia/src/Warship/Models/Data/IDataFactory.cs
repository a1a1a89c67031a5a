/*
 * Contract with three setup calls building data maps and a convention.
 */
namespace Warship.Models.Data {
    public interface IDataFactory {
        void CreateDataMap();
        void SetConvention();
        void CreatePlayerMap();
    }
}
