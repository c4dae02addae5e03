/*
 * Imports the parser's registration unit price entries into the construction's registration basic
 * unit prices. Each entry gets an aggregate category resolved from its category name, a basic unit
 * price type derived from it, and today's timestamp. It is also given all expense kind aggregates,
 * and its kanriku information is applied through ExpenseKindAggregateApplier. Each entry is added
 * with an empty stack id list, and the accessor data is rebuilt once after the loop.
 */
using Reactive.Bindings;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Core.Util;
using Privizo.Pages.Start.ViewModel;
using System;
using System.Linq;
using System.Threading;
using XMLParserLibrary.Entities;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public class XMLTourokuToRegistrationBasicUnitPrice
    {
        public XMLTourokuToRegistrationBasicUnitPrice(MergedXMLPurseData xmlParse, ConstructionManager constructionManager, ReactiveProperty<ProgressViewModel> rpProgressViewModel, ReactiveProperty<string> rpDetailMessage, CancellationToken token)
        {
            foreach (TourokutankaEntity sourceData in xmlParse.TourokutankaDatas)
            {
                rpProgressViewModel.Value.RpValue.Value++;

                rpDetailMessage.Value = sourceData.Page.ToString() + "ページ : " + sourceData.Name;

                // Cancelling stops the loop with an exception, so entries already added stay added
                // and the rebuild after the loop is skipped.
                token.ThrowIfCancellationRequested();

                AggregateCategoryCodeElement basicUnitPriceAggregateItem = GetAggregateCategoryCode(constructionManager, sourceData.AggregateCategoryCodeElement);

                decimal unitPrice = (decimal)sourceData.UnitPrice.Value;

                // Material is passed to the type lookup with the resolved category code, and the
                // update date is the current local time.
                var registrationBasicUnitPrice = new BasicUnitPriceStackEntity(sourceData, BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(basicUnitPriceAggregateItem.Value, Privizo.Types.BasicUnitPriceType.Material, constructionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData), new DisplayCodeElement(sourceData.Code), new DisplayCodeElement(sourceData.SubCode), new NameElement(sourceData.Name), new StandardNameElement(sourceData.Standard), new UnitPriceElement(unitPrice), new UnitElement(sourceData.QuantityUnit), new SummaryElement(string.Join(Environment.NewLine, sourceData.Summaries)), basicUnitPriceAggregateItem, new UpdateDateElement(DateTime.Now), null, sourceData.IsNotSiteClosingCorrectionTarget);

                // Each entry is given its own aggregate list fetched from the stack manager.
                registrationBasicUnitPrice.ExpenseKindAggregates = constructionManager.StackManager.GetAllExpenseKindAggregates(false);

                ExpenseKindAggregateApplier.Apply(registrationBasicUnitPrice, sourceData.AttachKanrikuInformations, constructionManager.StackManager);

                constructionManager.Construction.RegistrationBasicUnitPrices.Add((registrationBasicUnitPrice, new System.Collections.Generic.List<Core.Elements.StackIdElement>()));
            }

            constructionManager.Construction.BasicUnitPriceAccessor.RecreateRegistrationBasicUnitPriceData();
        }

        /// <summary>
        /// Returns the code of the one aggregate category whose name equals the parsed name
        /// exactly. An empty name, no match or several matches all give the default category code.
        /// For example, two categories with the same name fall back to the default.
        /// </summary>
        private AggregateCategoryCodeElement GetAggregateCategoryCode(ConstructionManager constructionManager, string xmlParseData)
        {
            if (!string.IsNullOrEmpty(xmlParseData))
            {
                var resultItems = constructionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.BasicUnitPriceAggregates.Where(x => x.BasicUnitPriceAggregateCategoryName == xmlParseData);

                if (resultItems.Any() && resultItems.Count() == 1)
                {
                    return new AggregateCategoryCodeElement(resultItems.First().BasicUnitPriceAggregateCategoryCode);
                }

                return new AggregateCategoryCodeElement(constructionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultBasicUnitPriceAggregateCategoryCode);
            }

            return new AggregateCategoryCodeElement(constructionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultBasicUnitPriceAggregateCategoryCode);
        }
    }
}
