/*
 * Turns parsed breakdown rows into estimate entries in two passes. The first pass takes each
 * level-0 row and, recursively, its descendants into the main stack tree, marking each row it
 * uses. The second pass takes every row left unmarked and builds it and its descendants under the
 * floating tree's root. Memo rows become memo entries; all other rows become classification
 * entries with corrections, expense target areas and premium areas. Progress counts and page/name
 * messages go to the supplied reactive properties as rows are processed.
 */
using System;
using System.Collections.Generic;
using Privizo.Core.Entities.Stack;
using System.Linq;
using Privizo.Core.StackData;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Entities.Expenses;
using Privizo.Common;
using Privizo.Core.Managers;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities;
using Privizo.Core.Elements;
using Privizo.Types;
using Privizo.Pages.Start.ViewModel;
using System.Threading;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.Location.Utilities;
using Privizo.Common.Utility;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
	/// <summary>
	/// 内訳データを集積します。
	/// </summary>
	public class XMLUchiwakeToNode
	{
		/// <summary>
		/// Only the construction's stack manager is kept from the construction manager passed in.
		/// </summary>
		readonly StackManager stackManager;
		readonly IEnumerable<ExpenseKindAggregateEntity> defaultExpenseKindAggregates;
		readonly IEnumerable<XMLParserLibrary.Entities.UchiwakeEntity> uchiwakeDatas;

		public XMLUchiwakeToNode( MergedXMLPurseData xmlParse, ConstructionManager constructionManager
			, Reactive.Bindings.ReactiveProperty<ProgressViewModel> rpProgressViewModel
			, Reactive.Bindings.ReactiveProperty<string> rpDetailMessage
			,  CancellationToken token )
		{
			// 初期化に必要な部分を退避。
			this.stackManager = constructionManager.StackManager;
			// Fetched once and cloned for each classification entry, so entries do not share one
			// aggregate collection.
			this.defaultExpenseKindAggregates = this.stackManager.GetAllExpenseKindAggregates( false );
			this.uchiwakeDatas = xmlParse.UchiwakeDatas;

			// メインの積算書を作成する。
			var root = constructionManager.StackManager.Construction.StackNodes.RootNode.Stack.StackId;
			// Only top-level rows start here; deeper rows are reached through AddChildStack.
			foreach ( var uchiwakeData in uchiwakeDatas.Where( n => ( n.Level == 0 ) ) )
			{
				// Cancellation is checked only between top-level rows, so a row's whole subtree is
				// built before a cancel takes effect.
				token.ThrowIfCancellationRequested();

				rpProgressViewModel.Value.RpValue.Value++;
				rpDetailMessage.Value = uchiwakeData.Page + "ページ : " + uchiwakeData.Name;

				var ekyoStackData = AddClassificationStack( root, uchiwakeData, false );
				this.AddChildStack( ekyoStackData, uchiwakeData, rpProgressViewModel, rpDetailMessage, false );
			}

			// 浮いている積算書を作成する。
			var rootFloatStack = constructionManager.StackManager.Construction.PDFFloatedStackNodes.RootNode.Stack.StackId;
			// The field initializer for usedUchiwakeDatas runs before this constructor body, so
			// the list is already filled by the main pass. Any row still unused when the loop
			// reaches it, whatever its level, starts its own entry under the floating root.
			foreach ( var uchiwakeData in this.uchiwakeDatas.Where( x => !this.usedUchiwakeDatas.Contains( x ) ) )
			{
				token.ThrowIfCancellationRequested();

				rpProgressViewModel.Value.RpValue.Value++;
				rpDetailMessage.Value = uchiwakeData.Page + "ページ : " + uchiwakeData.Name;

				//全部子どもで。
				var tesuStackData = AddClassificationStack( rootFloatStack, uchiwakeData, true );
				this.AddChildStack( tesuStackData, uchiwakeData, rpProgressViewModel, rpDetailMessage, true );
			}
		}

		// 内訳書に入っているはずの子ども工。
		void AddChildStack( IStack parentStack, XMLParserLibrary.Entities.UchiwakeEntity parentUchiwake, Reactive.Bindings.ReactiveProperty<ProgressViewModel> rpProgressViewModel, Reactive.Bindings.ReactiveProperty<string> rpDetailMessage, bool isFloatStack )
		{
			// A child is a row exactly one level deeper that appears later in the line order.
			if ( this.uchiwakeDatas.Any( n => ( n.Level == parentUchiwake.Level + 1 ) && ( n.TotalLineNumber > parentUchiwake.TotalLineNumber ) ) )
			{
				var childs = this.uchiwakeDatas.Where( n => ( n.Level == parentUchiwake.Level + 1 ) && ( n.TotalLineNumber > parentUchiwake.TotalLineNumber ) );

				if ( this.uchiwakeDatas.Any( x => ( x.Level <= parentUchiwake.Level ) && ( x.TotalLineNumber > parentUchiwake.TotalLineNumber ) ) )
				{
					childs = childs.Where( n => n.TotalLineNumber < this.uchiwakeDatas.Where( x => ( x.Level <= parentUchiwake.Level ) && ( x.TotalLineNumber > parentUchiwake.TotalLineNumber ) ).Min( y => y.TotalLineNumber ) );
				}

				foreach ( var child in childs )
				{
					rpDetailMessage.Value = child.Page + "ページ : " + child.Name;

					var childStackData = this.AddClassificationStack( parentStack.StackId, child, isFloatStack );
					this.AddChildStack( childStackData, child, rpProgressViewModel, rpDetailMessage, isFloatStack );
					// Progress is counted after the child's whole subtree has been built.
					rpProgressViewModel.Value.RpValue.Value++;
				}
			}
		}

		/// <summary>
		/// Filled by every row built. The floating pass reads it to find leftovers.
		/// </summary>
		readonly List<XMLParserLibrary.Entities.UchiwakeEntity> usedUchiwakeDatas = new List<XMLParserLibrary.Entities.UchiwakeEntity>();

		/// <summary>
		/// 内訳から積算を作成して追加します。
		/// </summary>
		IStack AddClassificationStack( StackIdElement parentStackId, XMLParserLibrary.Entities.UchiwakeEntity xmlData, bool isFloatStack )
		{
			// 使用したものとして登録する。
			// Floating rows are marked too, so a row built as a floating row's child is not
			// built again as an entry of its own.
			this.usedUchiwakeDatas.Add( xmlData );

			// Memo rows get no quantity defaults, corrections or area settings.
			if ( xmlData.LineInformation.LineInformationType == XMLParserLibrary.Entities.LineInformationType.Memogyo )
			{
				var memoStackEntity = new MemoStackEntity()
				{
					PDFSource = new ClassificationPDFSourceEntity( xmlData ),
					BasicUnitPriceType = { Value = BasicUnitPriceType.Memo },
					DisplayCode = { Value = "" },
					DisplaySubCode = { Value = "" },
					Name = { Value = xmlData.Name },
					StandardName = { Value = "" },
					Unit = { Value = xmlData.QuantityUnit },
					Quantity = { Value = xmlData.Quantity + "" },
					SourceQuantity = { Value = xmlData.Quantity + "" },
					Remarks = { Value = string.Join( "", new[] { xmlData.Summary } ) },

					IsSundryExpenseTarget1 = { Value = false },
					IsSundryExpenseTarget2 = { Value = false },
					IsSundryExpenseTarget3 = { Value = false },
					IsSundryExpenseTarget4 = { Value = false },
					IsSundryExpenseTarget5 = { Value = false },
					IsSundryExpenseTarget6 = { Value = false },
				};

				// Returns the first basic unit price whose type is Memo, because the entity's type
				// was set to Memo just above.
				var rate = stackManager.Construction.BasicUnitPriceAccessor.BasicUnitPrices.Where( x => ( x.BasicUnitPriceType == BasicUnitPriceType.SundryExpenseRate )
				|| ( x.BasicUnitPriceType == BasicUnitPriceType.SundryExpenseRateRound )
				|| ( x.BasicUnitPriceType == BasicUnitPriceType.SundryExpenseRound )
				|| ( x.BasicUnitPriceType == BasicUnitPriceType.Memo )
				|| ( x.BasicUnitPriceType == BasicUnitPriceType.BusinessLossPrevention )
				|| ( x.BasicUnitPriceType == BasicUnitPriceType.TemporaryCost ) ).ToList().FirstOrDefault( x => x.BasicUnitPriceType == memoStackEntity.BasicUnitPriceType.Value );
				// When no Memo price exists, the price reference fields and Locations keep their
				// defaults.
				if ( rate != null )
				{
					memoStackEntity.BasicUnitPriceYear.Value = rate.BasicUnitPriceYear;
					memoStackEntity.BasicUnitPriceMonth.Value = rate.BasicUnitPriceMonth;
					memoStackEntity.BasicUnitPriceRevision.Value = rate.BasicUnitPriceRevision;
					memoStackEntity.BasicUnitPriceCategoryCode.Value = rate.BasicUnitPriceCategoryCode;
					memoStackEntity.BasicUnitPriceCode.Value = rate.BasicUnitPriceCode;
					memoStackEntity.Locations = LocationUtility.GetBasicUnitPriceLocation( stackManager.Construction, memoStackEntity );
				}

				// Placed like a heading: through the stack manager, or under the floating root.
				if ( !isFloatStack )
				{
					this.stackManager.Add( parentStackId, memoStackEntity, null );
				}
				else
				{
					stackManager.Construction.PDFFloatedStackNodes.Add( StackNodeEntity.Create( parentStackId, memoStackEntity ) );
				}

				return memoStackEntity;
			}
			else
			{
				// Blank quantities default to "1" at level 0 and to "0" below it. Level 0 also
				// falls back to the unit "式" when none is given. For example, a top-level row with
				// no quantity and no unit gets "1" and "式".
				var stackEntity = new ClassificationStackEntity( stackManager.Construction.RoundSetting.Classification, defaultExpenseKindAggregates.Clone(), false )
				{
					PDFSource = new ClassificationPDFSourceEntity( xmlData ),
					Name = { Value = xmlData.Name },
					StandardName = { Value = xmlData.Standard },
					Quantity = { Value = xmlData.Level == 0 ? ( xmlData.Quantity == null || xmlData.Quantity.IsBlank ? 1 + "" : xmlData.Quantity.Value + "" ) : ( xmlData.Quantity == null || xmlData.Quantity.IsBlank ? 0 + "" : xmlData.Quantity.Value + "" ) },
					SurveyQuantity = { Value = "1" },
					Unit = { Value = xmlData.Level == 0 ? ( string.IsNullOrEmpty( xmlData.QuantityUnit ) ? "式" : xmlData.QuantityUnit ) : xmlData.QuantityUnit },
					Price = { Value = xmlData.Price == null || xmlData.Price.IsBlank ? 0 + "" : xmlData.Price.Value + "" },
					SourcePrice = { Value = xmlData.Price == null || xmlData.Price.IsBlank ? 0 + "" : xmlData.Price.Value + "" },
					UnitPrice = { Value = xmlData.UnitPrice == null || xmlData.UnitPrice.IsBlank ? 0 + "" : xmlData.UnitPrice.Value + "" },
					SourceUnitPrice = { Value = xmlData.UnitPrice == null || xmlData.UnitPrice.IsBlank ? 0 + "" : xmlData.UnitPrice.Value + "" },
					Summary = { Value = xmlData.Summary }
				};

				// 補正は全部入れる。（適用するか？は assign クラス側で判断する。）
				stackEntity.Corrections.AddRange( CorrectionCreationUtility.GetAllCorrections( stackManager.Construction ) );

				// Main-tree entries go through the stack manager. Floating entries are wrapped in
				// a node and added straight to the floating collection.
				if ( !isFloatStack )
				{
					this.stackManager.Add( parentStackId, stackEntity, null );
				}
				else
				{
					var fixedStack = StackNodeEntity.Create( parentStackId, stackEntity );
					stackManager.Construction.PDFFloatedStackNodes.Add( fixedStack );
				}

				// Expense target areas are matched by name only for top-level rows, and only when
				// more than one area exists. After copying, the expense status is refreshed.
				if ( this.stackManager.Construction.Expense.ExpenseTargetAreas.Count > 1 && xmlData.Level == 0 )
				{
					// 経費対象地区は名称から設定。
					var expenseTargetArea = UtilityToNode.FindExpenseTargetArea( this.stackManager.Construction, xmlData.Name, xmlData.ExpenseAreaInformations );
					stackEntity.ExpenseTargetArea.CopyFrom( expenseTargetArea );
					this.stackManager.Construction.Expense.UpdateStatus();
				}

				// 割増地区はここで。
				var area = UtilityToNode.FindStackArea( this.stackManager, parentStackId, xmlData.Name, isFloatStack );
				// The lookup returns a pair, and its two parts are copied into StackArea1 and
				// StackArea2 in order.
				var area1 = area.Item1;
				var area2 = area.Item2;
				stackEntity.StackArea1.CopyFrom( area1 );
				stackEntity.StackArea2.CopyFrom( area2 );

				return stackEntity;
			}
		}
	}
}
