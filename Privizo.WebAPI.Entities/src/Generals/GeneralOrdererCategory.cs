/*
 * Passes the orderer category code up as the inherited CategoryCode too.
 */
namespace Privizo.WebAPI.Entities.Generals;

public record GeneralOrdererCategory(string Year, string Month, short Revision, string OrdererCategoryCode) : GeneralCategory(Year, Month, Revision, OrdererCategoryCode);
