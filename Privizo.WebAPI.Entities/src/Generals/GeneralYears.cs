/*
 * Root key of year, month and revision; records compare by value.
 */
namespace Privizo.WebAPI.Entities.Generals;

public record GeneralYears(string Year, string Month, short Revision);
