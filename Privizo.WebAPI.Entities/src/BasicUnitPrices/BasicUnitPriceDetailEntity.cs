/*
 * Wire copy of a master row: the same properties as Privizo.MariaDB.DBEntities.BasicUnitPriceDetailDBEntity,
 * so AutoMapper maps it by name onto the client's SQLite entity.
 */
using System;

namespace Privizo.WebAPI.Entities.BasicUnitPrices;

public class BasicUnitPriceDetailEntity : CommonColumnEntity
{
    public string BasicUnitPriceYear { get; set; } = null!;
    public string BasicUnitPriceMonth { get; set; } = null!;
    public short BasicUnitPriceRevision { get; set; }
    public string BasicUnitPriceCategoryCode { get; set; } = null!;
    public string BasicUnitPriceCode { get; set; } = null!;
    public short BasicUnitPriceSequence { get; set; }
    public short BasicUnitPriceType { get; set; }
    public string Unit { get; set; } = null!;
    public decimal UnitPrice { get; set; }
    public short UnitPriceType { get; set; }
    public bool IsNotSiteClosingCorrectionTarget { get; set; }
    public string Document { get; set; } = null!;
    public string SelectionUnitPrice { get; set; } = null!;
    public DateTime UpdateDate { get; set; }
    public string Remarks { get; set; } = null!;
}
