/*
 * Holds an editable copy of the classification rounding settings as reactive properties for a
 * settings screen, and adds them to the branch settings the base view model already handles. The
 * constructor bundles each run of eight properties into one of twelve ReferencePriceGroup objects.
 * SetValues then copies the stored entity into them. ReflectRoundSetting writes the screen back
 * into that same entity and then walks every classification stack. For each stack it picks the
 * lower or higher rule groups by comparing the stack's depth with the direct or common divide
 * level. IsChanged compares the screen with the entity, so it reports edits that have not been
 * written back yet.
 */
using System;
using System.Linq;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.RoundSetting;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    /// <summary>
    /// Every value lives in its own ReactiveProperty so the view can bind to it. The twelve
    /// ReferencePriceGroup objects are given those same property instances, not copies of their
    /// values, so a group and the view always see one shared value.
    /// </summary>
    internal class HasuuUchiwakeViewModel : HasuuBranchViewModelBase
    {

    /// <summary>
    /// Master switch for the level split. When false, ReflectRoundSetting sends every stack through
    /// ReflectBranchStackRoundSetting, and none of the twelve lower or higher groups reach any
    /// stack. The groups are still saved to the entity.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDivideLevel { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    /// <summary>
    /// Divide level for direct construction cost stacks. A direct stack whose depth is less than or
    /// equal to this value gets the DirectLower groups, and a deeper one gets the DirectHigher
    /// groups. For example, with 2, depths 0 to 2 are lower and depth 3 upward is higher.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<int> RpDirectDivideLevel { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    /// <summary>
    /// First of eight properties for the direct lower title unit price rule, in the order the
    /// ReferencePriceGroup constructor takes them: Endome flag, position and type; Yuukouketa flag,
    /// position and type; then Marume position and type. Every set below repeats this order.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectLowerTitleTankaEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    /// <summary>
    /// Typed as HasuuEndomeType, so the Endome position is chosen from that enum, not entered as a
    /// number like the Yuukouketa and Marume positions.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpDirectLowerTitleTankaEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerTitleTankaEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectLowerTitleTankaYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    /// <summary>
    /// Plain int position for the Yuukouketa step. Nothing in this class limits its range, so
    /// whatever the view accepts is stored and written back unchanged.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<int> RpDirectLowerTitleTankaYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerTitleTankaYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// The Marume pair has no on/off property in any of the twelve sets, unlike the Endome and
    /// Yuukouketa steps.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<int> RpDirectLowerTitleTankaMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerTitleTankaMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Eight properties for the direct lower sundry expense round rule. Unlike the higher and
    /// common sets, these names have no Title word, so a search for DirectLowerTitleSundry finds
    /// nothing here, though the group fields built from them do include Title.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectLowerSundryExpenseRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpDirectLowerSundryExpenseRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerSundryExpenseRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectLowerSundryExpenseRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectLowerSundryExpenseRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerSundryExpenseRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectLowerSundryExpenseRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerSundryExpenseRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Direct lower sundry expense rate round rule, with the same order and the same naming without
    /// Title as the set above.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectLowerSundryExpenseRateRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpDirectLowerSundryExpenseRateRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerSundryExpenseRateRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectLowerSundryExpenseRateRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectLowerSundryExpenseRateRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerSundryExpenseRateRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectLowerSundryExpenseRateRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectLowerSundryExpenseRateRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// The direct higher sets start here. They hold the same three rules in the same eight-property
    /// order, apply to direct stacks deeper than RpDirectDivideLevel, and are loaded from and saved
    /// to the GreaterThanDivideLevel settings.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectHigherTitleTankaEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpDirectHigherTitleTankaEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleTankaEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectHigherTitleTankaYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectHigherTitleTankaYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleTankaYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectHigherTitleTankaMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleTankaMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Direct higher sundry expense round rule. Here the names do include Title, unlike the
    /// matching direct lower set.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectHigherTitleSundryExpenseRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpDirectHigherTitleSundryExpenseRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleSundryExpenseRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectHigherTitleSundryExpenseRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectHigherTitleSundryExpenseRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleSundryExpenseRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectHigherTitleSundryExpenseRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleSundryExpenseRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Direct higher sundry expense rate round rule, the last of the six direct sets.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectHigherTitleSundryExpenseRateRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpDirectHigherTitleSundryExpenseRateRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleSundryExpenseRateRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsDirectHigherTitleSundryExpenseRateRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectHigherTitleSundryExpenseRateRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleSundryExpenseRateRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpDirectHigherTitleSundryExpenseRateRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpDirectHigherTitleSundryExpenseRateRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Divide level for every stack whose area type is not DirectConstructionCost. The same
    /// less-than-or-equal test as for RpDirectDivideLevel decides lower or higher, but with its own
    /// value, so the two areas can split at different depths.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<int> RpCommonDivideLevel { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    /// <summary>
    /// Common lower title unit price rule. Its flag is named RpCommonLowerIsTitleTankaEndome, with
    /// Is after CommonLower and not at the front. The two Endome flags below follow the same
    /// pattern, so a search for names starting RpIsCommonLower misses these three.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpCommonLowerIsTitleTankaEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpCommonLowerTitleTankaEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleTankaEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonLowerTitleTankaYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonLowerTitleTankaYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleTankaYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonLowerTitleTankaMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleTankaMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Common lower sundry expense round rule. Its Endome flag again puts Is after CommonLower,
    /// while its Yuukouketa flag starts with RpIs.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpCommonLowerIsTitleSundryExpenseRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpCommonLowerTitleSundryExpenseRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleSundryExpenseRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonLowerTitleSundryExpenseRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonLowerTitleSundryExpenseRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleSundryExpenseRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonLowerTitleSundryExpenseRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleSundryExpenseRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Common lower sundry expense rate round rule, with the same flag naming as the set above.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpCommonLowerIsTitleSundryExpenseRateRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpCommonLowerTitleSundryExpenseRateRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleSundryExpenseRateRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonLowerTitleSundryExpenseRateRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonLowerTitleSundryExpenseRateRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleSundryExpenseRateRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonLowerTitleSundryExpenseRateRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonLowerTitleSundryExpenseRateRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// The common higher sets start here: three rules for non-direct stacks deeper than
    /// RpCommonDivideLevel, with all flag names in the usual RpIs order.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonHigherTitleTankaEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpCommonHigherTitleTankaEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleTankaEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonHigherTitleTankaYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonHigherTitleTankaYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleTankaYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonHigherTitleTankaMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleTankaMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Common higher sundry expense round rule.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonHigherTitleSundryExpenseRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpCommonHigherTitleSundryExpenseRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleSundryExpenseRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonHigherTitleSundryExpenseRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonHigherTitleSundryExpenseRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleSundryExpenseRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonHigherTitleSundryExpenseRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleSundryExpenseRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    /// <summary>
    /// Common higher sundry expense rate round rule, the last of the twelve sets.
    /// </summary>
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonHigherTitleSundryExpenseRateRoundEndome { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType> RpCommonHigherTitleSundryExpenseRateRoundEndomeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuEndomeType>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleSundryExpenseRateRoundEndomeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<bool> RpIsCommonHigherTitleSundryExpenseRateRoundYuukouketa { get; } = new Reactive.Bindings.ReactiveProperty<bool>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonHigherTitleSundryExpenseRateRoundYuukouketaRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleSundryExpenseRateRoundYuukouketaRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();
    public Reactive.Bindings.ReactiveProperty<int> RpCommonHigherTitleSundryExpenseRateRoundMarumeRoundPosition { get; } = new Reactive.Bindings.ReactiveProperty<int>();
    public Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType> RpCommonHigherTitleSundryExpenseRateRoundMarumeRoundType { get; } = new Reactive.Bindings.ReactiveProperty<Privizo.Common.HasuuMarumeType>();

        /// <summary>
        /// Twelve groups: two areas, times two sides of the divide level, times three rule kinds.
        /// They have no access modifier and no setter, so only this class reads them, and only the
        /// constructor assigns them. Each group turns load, write-back and compare for its eight
        /// properties into one call.
        /// </summary>
        ReferencePriceGroup DirectLowerTitleUnitPriceReference { get; }
        ReferencePriceGroup DirectLowerTitleSundryExpenseRoundReference { get; }
        ReferencePriceGroup DirectLowerTitleSundryExpenseRateRoundReference { get; }
        ReferencePriceGroup DirectHigherTitleUnitPriceReference { get; }
        ReferencePriceGroup DirectHigherTitleSundryExpenseRoundReference { get; }
        ReferencePriceGroup DirectHigherTitleSundryExpenseRateRoundReference { get; }
        ReferencePriceGroup CommonLowerTitleUnitPriceReference { get; }
        ReferencePriceGroup CommonLowerTitleSundryExpenseRoundReference { get; }
        ReferencePriceGroup CommonLowerTitleSundryExpenseRateRoundReference { get; }
        ReferencePriceGroup CommonHigherTitleUnitPriceReference { get; }
        ReferencePriceGroup CommonHigherTitleSundryExpenseRoundReference { get; }
        ReferencePriceGroup CommonHigherTitleSundryExpenseRateRoundReference { get; }


        /// <summary>
        /// Passes the node and the construction's classification settings to the base constructor,
        /// builds the twelve groups from the properties above, then loads the entity values into
        /// the screen.
        /// </summary>
        public HasuuUchiwakeViewModel(Model.HasuuBunruiNode node) : base(node, GetRoundSetting(node))
        {
            // Arguments must follow the group constructor's order. Swapping, say, a Yuukouketa
            // position with a Marume position still compiles, since both are
            // ReactiveProperty<int>, but it crosses the two rules without any error.
            DirectLowerTitleUnitPriceReference = new ReferencePriceGroup(RpIsDirectLowerTitleTankaEndome, RpDirectLowerTitleTankaEndomeRoundPosition, RpDirectLowerTitleTankaEndomeRoundType, RpIsDirectLowerTitleTankaYuukouketa, RpDirectLowerTitleTankaYuukouketaRoundPosition, RpDirectLowerTitleTankaYuukouketaRoundType,  RpDirectLowerTitleTankaMarumeRoundPosition, RpDirectLowerTitleTankaMarumeRoundType);
            // Direct lower sundry groups take the properties that have no Title in their names.
            DirectLowerTitleSundryExpenseRoundReference = new ReferencePriceGroup(RpIsDirectLowerSundryExpenseRoundEndome, RpDirectLowerSundryExpenseRoundEndomeRoundPosition, RpDirectLowerSundryExpenseRoundEndomeRoundType, RpIsDirectLowerSundryExpenseRoundYuukouketa, RpDirectLowerSundryExpenseRoundYuukouketaRoundPosition, RpDirectLowerSundryExpenseRoundYuukouketaRoundType,  RpDirectLowerSundryExpenseRoundMarumeRoundPosition, RpDirectLowerSundryExpenseRoundMarumeRoundType);
            DirectLowerTitleSundryExpenseRateRoundReference = new ReferencePriceGroup(RpIsDirectLowerSundryExpenseRateRoundEndome, RpDirectLowerSundryExpenseRateRoundEndomeRoundPosition, RpDirectLowerSundryExpenseRateRoundEndomeRoundType, RpIsDirectLowerSundryExpenseRateRoundYuukouketa, RpDirectLowerSundryExpenseRateRoundYuukouketaRoundPosition, RpDirectLowerSundryExpenseRateRoundYuukouketaRoundType,  RpDirectLowerSundryExpenseRateRoundMarumeRoundPosition, RpDirectLowerSundryExpenseRateRoundMarumeRoundType);
            // Direct higher groups use the same eight-slot order, fed from the DirectHigher
            // properties.
            DirectHigherTitleUnitPriceReference = new ReferencePriceGroup(RpIsDirectHigherTitleTankaEndome, RpDirectHigherTitleTankaEndomeRoundPosition, RpDirectHigherTitleTankaEndomeRoundType, RpIsDirectHigherTitleTankaYuukouketa, RpDirectHigherTitleTankaYuukouketaRoundPosition, RpDirectHigherTitleTankaYuukouketaRoundType,  RpDirectHigherTitleTankaMarumeRoundPosition, RpDirectHigherTitleTankaMarumeRoundType);
            DirectHigherTitleSundryExpenseRoundReference = new ReferencePriceGroup(RpIsDirectHigherTitleSundryExpenseRoundEndome, RpDirectHigherTitleSundryExpenseRoundEndomeRoundPosition, RpDirectHigherTitleSundryExpenseRoundEndomeRoundType, RpIsDirectHigherTitleSundryExpenseRoundYuukouketa, RpDirectHigherTitleSundryExpenseRoundYuukouketaRoundPosition, RpDirectHigherTitleSundryExpenseRoundYuukouketaRoundType,  RpDirectHigherTitleSundryExpenseRoundMarumeRoundPosition, RpDirectHigherTitleSundryExpenseRoundMarumeRoundType);
            DirectHigherTitleSundryExpenseRateRoundReference = new ReferencePriceGroup(RpIsDirectHigherTitleSundryExpenseRateRoundEndome, RpDirectHigherTitleSundryExpenseRateRoundEndomeRoundPosition, RpDirectHigherTitleSundryExpenseRateRoundEndomeRoundType, RpIsDirectHigherTitleSundryExpenseRateRoundYuukouketa, RpDirectHigherTitleSundryExpenseRateRoundYuukouketaRoundPosition, RpDirectHigherTitleSundryExpenseRateRoundYuukouketaRoundType,  RpDirectHigherTitleSundryExpenseRateRoundMarumeRoundPosition, RpDirectHigherTitleSundryExpenseRateRoundMarumeRoundType);
            // Common lower groups; for each, the first argument is the flag with Is placed after
            // CommonLower.
            CommonLowerTitleUnitPriceReference = new ReferencePriceGroup(RpCommonLowerIsTitleTankaEndome, RpCommonLowerTitleTankaEndomeRoundPosition, RpCommonLowerTitleTankaEndomeRoundType, RpIsCommonLowerTitleTankaYuukouketa, RpCommonLowerTitleTankaYuukouketaRoundPosition, RpCommonLowerTitleTankaYuukouketaRoundType,  RpCommonLowerTitleTankaMarumeRoundPosition, RpCommonLowerTitleTankaMarumeRoundType);
            CommonLowerTitleSundryExpenseRoundReference = new ReferencePriceGroup(RpCommonLowerIsTitleSundryExpenseRoundEndome, RpCommonLowerTitleSundryExpenseRoundEndomeRoundPosition, RpCommonLowerTitleSundryExpenseRoundEndomeRoundType, RpIsCommonLowerTitleSundryExpenseRoundYuukouketa, RpCommonLowerTitleSundryExpenseRoundYuukouketaRoundPosition, RpCommonLowerTitleSundryExpenseRoundYuukouketaRoundType,  RpCommonLowerTitleSundryExpenseRoundMarumeRoundPosition, RpCommonLowerTitleSundryExpenseRoundMarumeRoundType);
            CommonLowerTitleSundryExpenseRateRoundReference = new ReferencePriceGroup(RpCommonLowerIsTitleSundryExpenseRateRoundEndome, RpCommonLowerTitleSundryExpenseRateRoundEndomeRoundPosition, RpCommonLowerTitleSundryExpenseRateRoundEndomeRoundType, RpIsCommonLowerTitleSundryExpenseRateRoundYuukouketa, RpCommonLowerTitleSundryExpenseRateRoundYuukouketaRoundPosition, RpCommonLowerTitleSundryExpenseRateRoundYuukouketaRoundType,  RpCommonLowerTitleSundryExpenseRateRoundMarumeRoundPosition, RpCommonLowerTitleSundryExpenseRateRoundMarumeRoundType);
            // Common higher groups, built from the usual RpIs flags.
            CommonHigherTitleUnitPriceReference = new ReferencePriceGroup(RpIsCommonHigherTitleTankaEndome, RpCommonHigherTitleTankaEndomeRoundPosition, RpCommonHigherTitleTankaEndomeRoundType, RpIsCommonHigherTitleTankaYuukouketa, RpCommonHigherTitleTankaYuukouketaRoundPosition, RpCommonHigherTitleTankaYuukouketaRoundType,  RpCommonHigherTitleTankaMarumeRoundPosition, RpCommonHigherTitleTankaMarumeRoundType);
            CommonHigherTitleSundryExpenseRoundReference = new ReferencePriceGroup(RpIsCommonHigherTitleSundryExpenseRoundEndome, RpCommonHigherTitleSundryExpenseRoundEndomeRoundPosition, RpCommonHigherTitleSundryExpenseRoundEndomeRoundType, RpIsCommonHigherTitleSundryExpenseRoundYuukouketa, RpCommonHigherTitleSundryExpenseRoundYuukouketaRoundPosition, RpCommonHigherTitleSundryExpenseRoundYuukouketaRoundType,  RpCommonHigherTitleSundryExpenseRoundMarumeRoundPosition, RpCommonHigherTitleSundryExpenseRoundMarumeRoundType);
            CommonHigherTitleSundryExpenseRateRoundReference = new ReferencePriceGroup(RpIsCommonHigherTitleSundryExpenseRateRoundEndome, RpCommonHigherTitleSundryExpenseRateRoundEndomeRoundPosition, RpCommonHigherTitleSundryExpenseRateRoundEndomeRoundType, RpIsCommonHigherTitleSundryExpenseRateRoundYuukouketa, RpCommonHigherTitleSundryExpenseRateRoundYuukouketaRoundPosition, RpCommonHigherTitleSundryExpenseRateRoundYuukouketaRoundType,  RpCommonHigherTitleSundryExpenseRateRoundMarumeRoundPosition, RpCommonHigherTitleSundryExpenseRateRoundMarumeRoundType);
            // Must come last, because SetValues reads all twelve groups. Calling it before they
            // are assigned would throw a NullReferenceException.
            SetValues();

        }


        /// <summary>
        /// Static because it is evaluated in the base constructor argument list, where C# allows no
        /// instance access. The node argument is not read; the settings always come from the
        /// construction that App.RpConstructionManager currently holds.
        /// </summary>
        private static ICommonBranchRoundSetting GetRoundSetting(Model.HasuuBunruiNode node)
        {
            // A null Classification setting throws a plain Exception during construction, so this
            // view model is never created without an entity behind it.
            return App.RpConstructionManager.Value.Construction.RoundSetting.Classification ?? throw new Exception("内訳端数設定取得不可");
        }

        /// <summary>
        /// Cast again from the base RoundSettings on every access. Anything that is not a
        /// ClassificationRoundSettingEntity throws InvalidCastException. A null RoundSettings
        /// throws it as well, because the as cast gives null and the ?? throw follows.
        /// </summary>
        ClassificationRoundSettingEntity ClassificationRoundSetting => (RoundSettings as ClassificationRoundSettingEntity) ?? throw new InvalidCastException();

        protected override void SetValues()
        {
            // Loads the branch values the base class owns; the lines below add only the
            // classification-specific ones.
            base.SetValues();
            // The three scalars are copied by value, so later screen edits leave the entity
            // untouched until ReflectRoundSetting runs.
            RpIsDivideLevel.Value = ClassificationRoundSetting.IsDivideLevel.Value;
            // Neither divide level is range-checked here or on write-back; the values pass through
            // unchanged.
            RpDirectDivideLevel.Value = ClassificationRoundSetting.DirectConstructionCostDivideLevel.Value;
            RpCommonDivideLevel.Value = ClassificationRoundSetting.CommonTemporaryCostDivideLevel.Value;
            // Lower groups pair with the LessThanDivideLevel settings, and higher groups with
            // GreaterThanDivideLevel. A stack exactly at the divide level still gets the lower
            // rules in ReflectRoundSetting.
            DirectLowerTitleUnitPriceReference.SetValues(ClassificationRoundSetting.DirectConstructionCostTitleUnitPriceLessThanDivideLevelRoundSetting);
            DirectLowerTitleSundryExpenseRoundReference.SetValues(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting);
            DirectLowerTitleSundryExpenseRateRoundReference.SetValues(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting);
            DirectHigherTitleUnitPriceReference.SetValues(ClassificationRoundSetting.DirectConstructionCostTitleUnitPriceGreaterThanDivideLevelRoundSetting);
            DirectHigherTitleSundryExpenseRoundReference.SetValues(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting);
            DirectHigherTitleSundryExpenseRateRoundReference.SetValues(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting);
            // Common area groups load from the CommonTemporaryCost settings, using the same lower
            // and higher pairing.
            CommonLowerTitleUnitPriceReference.SetValues(ClassificationRoundSetting.CommonTemporaryCostTitleUnitPriceLessThanDivideLevelRoundSetting);
            CommonLowerTitleSundryExpenseRoundReference.SetValues(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting);
            CommonLowerTitleSundryExpenseRateRoundReference.SetValues(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting);
            CommonHigherTitleUnitPriceReference.SetValues(ClassificationRoundSetting.CommonTemporaryCostTitleUnitPriceGreaterThanDivideLevelRoundSetting);
            CommonHigherTitleSundryExpenseRoundReference.SetValues(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting);
            CommonHigherTitleSundryExpenseRateRoundReference.SetValues(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting);
        }

        /// <summary>
        /// Writes the screen values into the classification entity, then pushes them into each
        /// classification stack's own settings through ReflectValues.
        /// </summary>
        public override void ReflectRoundSetting()
        {
            // Base branch values go back first, matching the load order in SetValues.
            ReflectBranchRoundSetting();
            // Once these three writes are done, IsChanged finds no difference for the scalars,
            // since it compares against these same fields.
            ClassificationRoundSetting.IsDivideLevel.Value = RpIsDivideLevel.Value;
            ClassificationRoundSetting.DirectConstructionCostDivideLevel.Value = RpDirectDivideLevel.Value;
            ClassificationRoundSetting.CommonTemporaryCostDivideLevel.Value = RpCommonDivideLevel.Value;
            // Each group writes its eight values into the entity setting of the same side and
            // kind, the reverse of the SetValues pairing.
            DirectLowerTitleUnitPriceReference.ReflectPriceRoundSetting(ClassificationRoundSetting.DirectConstructionCostTitleUnitPriceLessThanDivideLevelRoundSetting);
            DirectLowerTitleSundryExpenseRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting);
            DirectLowerTitleSundryExpenseRateRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting);
            DirectHigherTitleUnitPriceReference.ReflectPriceRoundSetting(ClassificationRoundSetting.DirectConstructionCostTitleUnitPriceGreaterThanDivideLevelRoundSetting);
            DirectHigherTitleSundryExpenseRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting);
            DirectHigherTitleSundryExpenseRateRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting);
            // Common area write-back uses the CommonTemporaryCost settings, with lower going to
            // LessThanDivideLevel and higher to GreaterThanDivideLevel.
            CommonLowerTitleUnitPriceReference.ReflectPriceRoundSetting(ClassificationRoundSetting.CommonTemporaryCostTitleUnitPriceLessThanDivideLevelRoundSetting);
            CommonLowerTitleSundryExpenseRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting);
            CommonLowerTitleSundryExpenseRateRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting);
            CommonHigherTitleUnitPriceReference.ReflectPriceRoundSetting(ClassificationRoundSetting.CommonTemporaryCostTitleUnitPriceGreaterThanDivideLevelRoundSetting);
            CommonHigherTitleSundryExpenseRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting);
            CommonHigherTitleSundryExpenseRateRoundReference.ReflectPriceRoundSetting(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting);

            // The filter accepts every stack, so each ClassificationStackEntity is visited.
            // Per-stack rules are taken from the screen groups, not read back from the entity just
            // written.
            ReflectValues<ClassificationStackEntity>(s => true, stack =>
            {
                // The ! only silences the nullable warning; it adds no runtime check.
                var roundSetting = stack.RoundSettings!;
                // Depth is the breadcrumb count minus one. A stack with three breadcrumb entries
                // has level 2, so with a divide level of 2 it still gets the lower rules, and with
                // four entries it gets the higher ones.
                var level = App.RpConstructionManager.Value.StackManager.GetBreadcrumbs(stack.StackId).Count() - 1;
                // Any area type other than DirectConstructionCost falls through to the common
                // branches below.
                var isDirect = stack.StackArea1.StackAreaType.Value == Types.StackAreaType.DirectConstructionCost;
                // Without the split, the level and area computed above go unused, and the base
                // class decides what the stack receives.
                if (!RpIsDivideLevel.Value)
                {
                    // Only the stack's settings are passed, not its level or area, so every stack
                    // is handled the same way on this path.
                    ReflectBranchStackRoundSetting(roundSetting);
                }
                else if (isDirect)
                {
                    // Less than or equal, so the divide level itself belongs to the lower side.
                    // With a divide level of 0, only level 0 stacks are lower.
                    if (level <= RpDirectDivideLevel.Value)
                        ApplyForHigherLower(DirectLowerTitleUnitPriceReference, DirectLowerTitleSundryExpenseRoundReference, DirectLowerTitleSundryExpenseRateRoundReference);
                    else
                        ApplyForHigherLower(DirectHigherTitleUnitPriceReference, DirectHigherTitleSundryExpenseRoundReference, DirectHigherTitleSundryExpenseRateRoundReference);
                }
                else if (level <= RpCommonDivideLevel.Value)
                {
                    // Non-direct stack at a depth up to RpCommonDivideLevel: the common lower
                    // rules apply.
                    ApplyForHigherLower(CommonLowerTitleUnitPriceReference, CommonLowerTitleSundryExpenseRoundReference, CommonLowerTitleSundryExpenseRateRoundReference);
                }
                else
                {
                    // Non-direct stack deeper than RpCommonDivideLevel, the only case left: the
                    // common higher rules apply.
                    ApplyForHigherLower(CommonHigherTitleUnitPriceReference, CommonHigherTitleSundryExpenseRoundReference, CommonHigherTitleSundryExpenseRateRoundReference);
                }
                // Local function declared after its calls, which C# permits. It captures
                // roundSetting from the enclosing lambda, so each call writes into the stack
                // currently being visited.
                void ApplyForHigherLower(ReferencePriceGroup title, ReferencePriceGroup round, ReferencePriceGroup rateRound)
                {
                    if (!roundSetting.IsIndividualRoundSettingTitleUnitPrice.Value) title.ReflectPriceRoundSetting(roundSetting.TitleUnitPriceRoundSetting);
                    if (!roundSetting.IsIndividualRoundSettingTitleSundryExpenseRound.Value) round.ReflectPriceRoundSetting(roundSetting.TitleSundryExpenseRoundRoundSetting);
                    if (!roundSetting.IsIndividualRoundSettingTitleSundryExpenseRateRound.Value) rateRound.ReflectPriceRoundSetting(roundSetting.TitleSundryExpenseRateRoundRoundSetting);
                    // The details unit price and details price rules are not split by level. Every
                    // stack whose own flag is false gets the same two groups whichever side of the
                    // divide it sits on, and a stack with the flag set keeps its own values.
                    if (!roundSetting.IsIndividualRoundSettingDetailsUnitPrice.Value)
                        DetailsUnitPriceReference.ReflectPriceRoundSetting(roundSetting.DetailsUnitPriceRoundSetting);
                    if (!roundSetting.IsIndividualRoundSettingDetailsPrice.Value)
                        DetailsPriceReference.ReflectPriceRoundSetting(roundSetting.DetailsPriceRoundSetting);
                }
            });

        }

        /// <summary>
        /// Reports whether the screen differs from the stored entity, with base.IsChanged covering
        /// the branch values. The || chain stops at the first difference, so once an earlier
        /// comparison differs, later groups are not compared.
        /// </summary>
        public override bool IsChanged()
        {
            // Each group's IsChanged is given the entity setting that SetValues loads that group
            // from and ReflectRoundSetting writes it to. The three scalars are compared directly
            // as values.
            return base.IsChanged() || RpIsDivideLevel.Value != ClassificationRoundSetting.IsDivideLevel.Value||
                   RpDirectDivideLevel.Value != ClassificationRoundSetting.DirectConstructionCostDivideLevel.Value||
                   RpCommonDivideLevel.Value != ClassificationRoundSetting.CommonTemporaryCostDivideLevel.Value||
                   DirectLowerTitleUnitPriceReference.IsChanged(ClassificationRoundSetting.DirectConstructionCostTitleUnitPriceLessThanDivideLevelRoundSetting) ||
                   DirectLowerTitleSundryExpenseRoundReference.IsChanged(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting) ||
                   DirectLowerTitleSundryExpenseRateRoundReference.IsChanged(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting) ||
                   DirectHigherTitleUnitPriceReference.IsChanged(ClassificationRoundSetting.DirectConstructionCostTitleUnitPriceGreaterThanDivideLevelRoundSetting) ||
                   DirectHigherTitleSundryExpenseRoundReference.IsChanged(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting) ||
                   DirectHigherTitleSundryExpenseRateRoundReference.IsChanged(ClassificationRoundSetting.DirectConstructionCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting) ||
                   CommonLowerTitleUnitPriceReference.IsChanged(ClassificationRoundSetting.CommonTemporaryCostTitleUnitPriceLessThanDivideLevelRoundSetting) ||
                   CommonLowerTitleSundryExpenseRoundReference.IsChanged(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting) ||
                   CommonLowerTitleSundryExpenseRateRoundReference.IsChanged(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting) ||
                   CommonHigherTitleUnitPriceReference.IsChanged(ClassificationRoundSetting.CommonTemporaryCostTitleUnitPriceGreaterThanDivideLevelRoundSetting) ||
                   CommonHigherTitleSundryExpenseRoundReference.IsChanged(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting) ||
                   CommonHigherTitleSundryExpenseRateRoundReference.IsChanged(ClassificationRoundSetting.CommonTemporaryCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting);
        }
    }
}
