/*
 * Carries the header row of one machine operation price table: its identifying year, month,
 * revision and category codes, its names, formula strings, dates, remarks and display order.
 * MessagePack writes each field at its Key position, so renumbering or reusing a key breaks data
 * exchanged with the other side.
 */
using System;
using MessagePack;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.MachineOperations;

[MessagePackObject]
public class MachineOperationEntity : CommonColumnEntity
{
    /// <summary>
    /// Year and month are strings, so sorting them as text puts "9" after "10" unless they are
    /// written at a fixed width.
    /// </summary>
    [Key(0)]
    public string MachineOperationYear { get; set; } = null!;
    [Key(1)]
    public string MachineOperationMonth { get; set; } = null!;
    [Key(2)]
    public short MachineOperationRevision { get; set; }
    [Key(3)]
    public string MachineOperationOrdererCategoryCode { get; set; } = null!;
    [Key(4)]
    public string MachineOperationStandardCategoryCode { get; set; } = null!;
    [Key(5)]
    public string MachineOperationCode { get; set; } = null!;
    [Key(6)]
    public string MachineOperationDisplayCode { get; set; } = null!;
    [Key(7)]
    public string MachineOperationName { get; set; } = null!;
    [Key(8)]
    public string MachineOperationNameKana { get; set; } = null!;
    [Key(9)]
    public string MachineOperationNameAlias { get; set; } = null!;
    [Key(10)]
    public string MachineOperationStandardName { get; set; } = null!;
    [Key(11)]
    public short PriceTableType { get; set; }
    [Key(12)]
    public string QuantitySurveyFormula { get; set; } = null!;
    [Key(13)]
    public string UnitFormula { get; set; } = null!;
    [Key(14)]
    public string UnitPriceRoundFormula { get; set; } = null!;
    [Key(15)]
    public string Document { get; set; } = null!;
    /// <summary>
    /// UpdateDate and StatementYearMonth are plain DateTime values, with no time zone handling
    /// here.
    /// </summary>
    [Key(16)]
    public DateTime UpdateDate { get; set; }
    [Key(17)]
    public DateTime StatementYearMonth { get; set; }
    [Key(18)]
    public string Remarks { get; set; } = null!;
    [Key(19)]
    public long DisplayOrder { get; set; }
}
