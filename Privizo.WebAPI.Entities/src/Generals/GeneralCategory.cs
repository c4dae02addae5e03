/*
 * Adds one category code to the year, month and revision key.
 */
namespace Privizo.WebAPI.Entities.Generals;

public record GeneralCategory(string Year, string Month, short Revision, string CategoryCode) : GeneralYears(Year, Month, Revision);
