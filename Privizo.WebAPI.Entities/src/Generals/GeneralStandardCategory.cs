/*
 * Narrows an orderer category key by standard category code; the name defaults to empty.
 */
namespace Privizo.WebAPI.Entities.Generals;

public record GeneralStandardCategory(string Year, string Month, short Revision, string OrdererCategoryCode, string StandardCategoryCode, string StandardCategoryName = "") : GeneralOrdererCategory(Year, Month, Revision, OrdererCategoryCode);
