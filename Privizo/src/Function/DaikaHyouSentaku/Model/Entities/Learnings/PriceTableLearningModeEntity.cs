/*
 * Holds a price table's learning mode and recommend-learning mode. An instance is built either
 * from a stored row, together with that row's key and update date, or from the two modes alone. In
 * the second case Year, Month, the category codes, PriceTableCode and UpdateDate stay null and
 * Revision stays 0.
 */
using System;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings
{
    public class PriceTableLearningModeEntity
    {
        /// <summary>
        /// The key fields have private setters but are assigned only in the database constructor.
        /// </summary>
        public string Year { get; private set; }
        public string Month { get; private set; }
        public short Revision { get; private set; }
        public string OrdererCategoryCode { get; private set; }
        public string StandardCategoryCode { get; private set; }
        public string PriceTableCode { get; private set; }
        public PriceTableLearningType Mode { get; }
        public PriceTableRecommendLearningType RecommentMode { get; }
        public string UpdateDate { get; private set; }

        /// <summary>
        /// ＤＢから取得したオブジェクトを変換して、積算価格表、条件単価学習モードエンティティのオブジェクトのインスタンスを生成します。
        /// </summary>
        /// <param name="learningMode">ＤＢから取得したオブジェクトを指定します。</param>
        /// <exception cref="ArgumentNullException">learningModeがNULLの場合に例外が発生します。</exception>
        public PriceTableLearningModeEntity(PriceTableLearningModeDBEntity learningMode)
        {
            //引数チェック
            if (learningMode == null) { throw new ArgumentNullException(); }

            this.Year = learningMode.Year;
            this.Month = learningMode.Month;
            this.Revision = learningMode.Revision;
            this.OrdererCategoryCode = learningMode.OrdererCategoryCode;
            this.StandardCategoryCode = learningMode.StandardCategoryCode;
            this.PriceTableCode = learningMode.PriceTableCode;
            // The stored mode is converted to the enum, with PriceTableLearningType.Learning given
            // as the default value.
            this.Mode = (learningMode.Mode).ToEnum<PriceTableLearningType>(PriceTableLearningType.Learning);
            // The stored recommend mode is converted the same way, with UseRecommend as the
            // default value.
            this.RecommentMode = (learningMode.RecommendMode).ToEnum<PriceTableRecommendLearningType>(PriceTableRecommendLearningType.UseRecommend);
            // UpdateDate is kept as the row's text without reformatting.
            this.UpdateDate = learningMode.UpdateDate;

        }

        /// <summary>
        /// 学習モードと推奨学習モードから、積算価格表、条件単価学習モードエンティティのオブジェクトのインスタンスを生成します。
        /// </summary>
        /// <param name="priceTableLearningType">学習モードを指定します。</param>
        /// <param name="priceTableRecommendLearningType">推奨学習モードを指定します。</param>
        public PriceTableLearningModeEntity(PriceTableLearningType priceTableLearningType, PriceTableRecommendLearningType priceTableRecommendLearningType)
        {
            // This constructor sets only the two modes. The key fields and UpdateDate stay null
            // and Revision stays 0, so the instance carries no table identity.
            this.Mode = priceTableLearningType;
            this.RecommentMode = priceTableRecommendLearningType;
        }
    }
}
