/*
 * Keeps one row of contract amounts as seven strings. They are the initial government estimate,
 * initial contract, previous changed contract, this change's official amount, this change's
 * contract amount, the increase or decrease, and a summary.
 */
namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities
{
  /// <summary>
  /// 金額情報
  /// </summary>
  internal class TotalAmountInformationEntity
  {
    /// <summary>
    /// Amounts stay as text with no parsing, so signs and separators in the increase or decrease
    /// survive as given.
    /// </summary>
    internal TotalAmountInformationEntity(string initialGovernmentEstimatedAmount, string initialContractAmount, string previouslyChangedContractAmount, string thisTimeTheAmountChangedByTheOfficialAmount, string theContractAmountChangedThisTime, string increaseDecrease, string summary)
    {
      InitialGovernmentEstimatedAmount = initialGovernmentEstimatedAmount;
      InitialContractAmount = initialContractAmount;
      PreviouslyChangedContractAmount = previouslyChangedContractAmount;
      ThisTimeTheAmountChangedByTheOfficialAmount = thisTimeTheAmountChangedByTheOfficialAmount;
      TheContractAmountChangedThisTime = theContractAmountChangedThisTime;
      IncreaseDecrease = increaseDecrease;
      Summary = summary;
    }
    /// <summary>
    /// These are get-only auto-properties, so unlike the other entities' private setters they can
    /// be assigned only inside this constructor.
    /// </summary>
    internal string InitialGovernmentEstimatedAmount { get; }
    internal string InitialContractAmount { get; }
    internal string PreviouslyChangedContractAmount { get; }
    internal string ThisTimeTheAmountChangedByTheOfficialAmount { get; }
    internal string TheContractAmountChangedThisTime { get; }
    internal string IncreaseDecrease { get; }
    internal string Summary { get; }
  }
}
