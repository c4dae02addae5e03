/*
 * Holds the fixed layout settings the readers use to find text in the converter's page XML: paper
 * sizes in points, rectangles given as left (_l), top (_t), right (_r) and bottom (_b)
 * coordinates, and anchor words to look for inside them. Every property is get-only with an
 * initializer, so an instance keeps the same values for its whole life and readers can share it.
 * The title reader uses the Tenzai, TitlePageConstructionName and HattyumotoInformation settings,
 * passing only top and bottom for the first two. The tree reader uses the IgnoreTreePageWord
 * rectangle, TitleSignSpace, ColumnTitleSignRun and IgnoreRowWord. StyleNumberWord and
 * ClassificationNumberWord are written as regular expressions: "第.+?号様式" lazily matches the
 * shortest run of one or more characters between 第 and 号様式.
 */
using System;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    /// <summary>
    /// 神奈川県県土 > 機器単価積算システム > 積算書 読込みの設定情報
    /// </summary>
    class LorrimexKendoKigyotyoReaderConf
    {
        // 設計書 共通

        /// <summary>
        /// 横用紙の用紙の高さ
        /// </summary>
        public double ExpectedHeight1 { get; } = 595;

        /// <summary>
        /// 横用紙の用紙の幅
        /// </summary>
        public double ExpectedWidth1 { get; } = 841;

        /// <summary>
        ///縦用紙の用紙の高さ
        /// </summary>
        public double ExpectedHeight2 { get; } = 842;

        /// <summary>
        /// 縦用紙の用紙の幅
        /// </summary>
        public double ExpectedWidth2 { get; } = 595;

        /// <summary>
        /// 縦長とみなす高さ
        /// </summary>
        public double IgnoreAnyMoreWidth { get; } = 1000;

        // タイトルページ 1,3ページ目

        /// <summary>
        /// 機器単価積算システム が記載された様式番号　右側領域
        /// </summary>
        public double StyleNumber_r { get; } = 120;

        /// <summary>
        /// 機器単価積算システム が記載された様式番号　下側領域
        /// </summary>
        public double StyleNumber_b { get; } = 60;

        /// <summary>
        /// 機器単価積算システム が記載された様式番号　基準文字
        /// </summary>
        public string StyleNumberWord { get; } = "第.+?号様式";

        /// <summary>
        /// 図面名が記載された様式番号　基準文字
        /// </summary>
        public string DrawingNameWord { get; } = "図面名";

        /// <summary>
        /// 図面名　左側領域
        /// </summary>
        public double DrawingName_l { get; } = 450;

        /// <summary>
        /// 図面名　上側領域
        /// </summary>
        public double DrawingName_t { get; } = 530;

        /// <summary>
        /// 図面名　右側領域
        /// </summary>
        public double DrawingName_r { get; } = 650;

        /// <summary>
        /// 図面名　下側領域
        /// </summary>
        public double DrawingName_b { get; } = 545;

        /// <summary>
        /// 集計が記載された上部領域　基準文字
        /// </summary>
        public string TotallingWord { get; } = "集計";

        /// <summary>
        /// 集計が記載された上部領域　左側領域
        /// </summary>
        public double Totallinge_l { get; } = 58;

        /// <summary>
        /// 集計が記載された上部領域　上側領域
        /// </summary>
        public double Totallinge_t { get; } = 55;

        /// <summary>
        /// 集計が記載された上部領域　右側領域
        /// </summary>
        public double Totallinge_r { get; } = 230;

        /// <summary>
        /// 集計が記載された上部領域　下側領域
        /// </summary>
        public double Totallinge_b { get; } = 70;

        /// <summary>
        /// 当初設計基準　が記載された上部領域　基準文字
        /// </summary>
        public string OriginalDesignReferenceDateWord { get; } = "当初設計基準";

        /// <summary>
        /// 総括情報　左側領域
        /// </summary>
        public double OverViewInformation_l { get; } = 120;

        /// <summary>
        /// 総括情報　上側領域
        /// </summary>
        public double OverViewInformation_t { get; } = 70;

        /// <summary>
        /// 総括情報　右側領域
        /// </summary>
        public double OverViewInformation_r { get; } = 770;

        /// <summary>
        /// 総括情報　下側領域
        /// </summary>
        public double OverViewInformation_b { get; } = 580;

        /// <summary>
        /// 施工点在情報 　予定書番号　基準文字
        /// </summary>
        public string ConstructionSiteWord { get; } = "施工点在情報";

        /// <summary>
        /// 施工点在情報 　予定書番号　左側領域
        /// </summary>
        public double ConstructionSite_l { get; } = 280;

        /// <summary>
        /// 施工点在情報 　予定書番号　上側領域
        /// </summary>
        public double ConstructionSite_t { get; } = 59;

        /// <summary>
        ///  施工点在情報 　予定書番号　右側領域
        /// </summary>
        public double ConstructionSite_r { get; } = 550;

        /// <summary>
        ///  施工点在情報 　予定書番号　下側領域
        /// </summary>
        public double ConstructionSite_b { get; } = 85;

        /// <summary>
        /// 様式番号が記載された上部領域　基準文字
        /// </summary>
        public string ClassificationNumberWord { get; } = "第.+?号様式";

        /// <summary>
        /// 文書分類番号　左側領域
        /// </summary>
        public double ClassificationNumber_l { get; } = 680;

        /// <summary>
        /// 文書分類番号　上側領域
        /// </summary>
        public double ClassificationNumber_t { get; } = 530;

        /// <summary>
        /// 文書分類番号　右側領域
        /// </summary>
        public double ClassificationNumber_r { get; } = 820;

        /// <summary>
        /// 文書分類番号　下側領域
        /// </summary>
        public double ClassificationNumber_b { get; } = 555;

        /// <summary>
        /// 積算諸条件調書
        /// </summary>
        public string ConditionsRecordWord { get; } = "積算諸条件調書";

        /// <summary>
        /// 積算諸条件調書　左側領域
        /// </summary>
        public double ConditionsRecordWord_l { get; } = 40;

        /// <summary>
        /// 積算諸条件調書　上側領域
        /// </summary>
        public double ConditionsRecordWord_t { get; } = 25;

        /// <summary>
        /// 積算諸条件調書　右側領域
        /// </summary>
        public double ConditionsRecordWord_r { get; } = 280;

        /// <summary>
        /// 積算諸条件調書　下側領域
        /// </summary>
        public double ConditionsRecordWord_b { get; } = 85;

        /// <summary>
        /// 未登録単価が記載された上部領域　基準文字
        /// </summary>
        public string IndividualUnitPriceWord { get; } = "未登録単価";

        /// <summary>
        /// 未登録単価　左側領域
        /// </summary>
        public double IndividualUnitPrice_l { get; } = 250;

        /// <summary>
        /// 未登録単価　上側領域
        /// </summary>
        public double IndividualUnitPrice_t { get; } = 40;

        /// <summary>
        /// 未登録単価　右側領域
        /// </summary>
        public double IndividualUnitPrice_r { get; } = 540;

        /// <summary>
        /// 未登録単価　下側領域
        /// </summary>
        public double IndividualUnitPrice_b { get; } = 70;

        /// <summary>
        /// 積算設計書　基準文字
        /// </summary>
        public string TenzaiWord { get; } = "点在";

        /// <summary>
        /// 積算設計書　上側領域
        /// </summary>
        public double Tenzai_t { get; } = 170;

        /// <summary>
        /// 積算設計書　下側領域
        /// </summary>
        public double Tenzai_b { get; } = 220;

        /// <summary> 
        /// 工事名称　上側領域
        /// </summary>
        public double TitlePageConstructionName_t { get; } = 230;

        /// <summary>
        /// 工事名称　下側領域
        /// </summary>
        public double TitlePageConstructionName_b { get; } = 270;

        /// <summary>
        /// 受注者 基本情報　左側領域
        /// </summary>
        public double HattyumotoInformation_l { get; } = 550;

        /// <summary>
        /// 受注者 基本情報　上側領域
        /// </summary>
        public double HattyumotoInformation_t { get; } = 400;

        /// <summary>
        /// 受注者 基本情報　右側領域
        /// </summary>
        public double HattyumotoInformation_r { get; } = 800;

        /// <summary>
        /// 受注者 基本情報　下側領域
        /// </summary>
        public double HattyumotoInformation_b { get; } = 510;

        /// <summary>
        /// 合計（D）項目 右側領域
        /// </summary>
        public double DesignMoney_r { get; } = 369.4;

        /// <summary>
        /// 消費税金 左側、右側領域
        /// </summary>
        public double ConsumptionTax_l { get; } =  545.8;
        /// <summary>
        /// Right x bound of the consumption-tax column, paired with ConsumptionTax_l under the
        /// summary above. The pair sets only a horizontal span, 721.2 − 545.8 = 175.4 points wide,
        /// with no top or bottom given here. DesignMoney_r sets a single right edge of 369.4 for
        /// the total (D) column, which therefore lies wholly left of the tax span.
        /// </summary>
        public double ConsumptionTax_r { get; } = 721.2;

        /// <summary>
        /// 設計書の設計書番号 項目検出の基準文字
        /// </summary>
        public string IDTitleWord { get; } = "設計書番号";

        /// <summary>
        /// 設計書の工事名称 項目検出の基準文字
        /// </summary>
        public string ConstructionNameTitleWord { get; } = "工事名称";

        /// <summary>
        /// 表紙をスルーするワード
        /// </summary>
        public string IgnoreTreePageWord { get; } = "合";

        /// <summary>
        /// 表紙をスルーするワード　に対するx座標
        /// </summary>
        public double IgnoreTreePageWord_l { get; } = 370;

        /// <summary>
        /// 表紙をスルーするワード　に対するy座標
        /// </summary>
        public double IgnoreTreePageWord_t { get; } = 530;

        /// <summary>
        /// 表紙をスルーするワード　に対するx座標
        /// </summary>
        public double IgnoreTreePageWord_r { get; } = 440;

        /// <summary>
        /// 表紙をスルーするワード　に対するy座標
        /// </summary>
        public double IgnoreTreePageWord_b { get; } = 555;

        /// <summary>
        /// タイトルと判定する行高
        /// </summary>
        public double TitleSignSpace { get; } = 90;

        /// <summary>
        /// タイトルと判定する対象文字
        /// </summary>
        public string ColumnTitleSignRun { get; } = "名称";

        /// <summary>
        ///無視する行の合計記号
        /// </summary>
        public Char IgnoreRowWord { get; } = '計';


        /// <summary>
        /// 「金」を基準としたセル位置
        /// </summary>
        public string RelativeReferencePositionWord { get; } = "金";
        /// <summary>
        /// 「金」を基準としたセル位置
        /// </summary>
        public double RelativeReferencePositionWord_t { get; } = 90;
        /// <summary>
        /// 「金」を基準としたセル位置
        /// </summary>
        public string RelativeReferencePositionWord2 { get; } = "円";

        /// <summary>
        /// 番号コードの起点のワード
        /// </summary>
        public string TitleNumberCodeStartWord { get; } = "No.";

        /// <summary>
        /// 調査数量の起点のワード
        /// </summary>
        public string SurveyQuantityStartWord { get; } = "：";

        /// <summary>
        /// Three single-letter ASCII strings grouped for summary-cell reference-position handling.
        /// The get-only property fixes only the reference: every read returns the same array
        /// instance, so assigning an element through it changes what every later reader of this
        /// configuration object sees. The initializer runs once per instance, so two configuration
        /// objects hold separate arrays.
        /// </summary>
        public string[] IgnoreSummaryCellRelativeReferencePositionWords { get; } = new string[] { "W", "L", "I" };


        /// <summary>
        /// This is a full-width equals sign (U+FF1D), not the ASCII '='. An ordinal Contains or
        /// Equals against text that holds only ASCII '=' will not find it.
        /// </summary>
        public string IgnoreSummaryCellRelativeReferencePositionWord { get; } = "＝";

        /// <summary>
        /// No及びコードの高さ
        /// </summary>
        public double TitleNumberAndCodeAreasHeight { get; } = 6;

        /// <summary>
        /// 未登録単価のグリッドタイトル NO
        /// </summary>
        public string IndividualUnitPriceGridTitle_Number { get; } = "NO";

        /// <summary>
        /// 未登録単価のグリッドタイトル 
        /// </summary>
        public string IndividualUnitPriceGridTitle_Code { get; } = "変更回数";

        /// <summary>
        /// 未登録単価のグリッドタイトル 
        /// </summary>
        public string IndividualUnitPriceGridTitle_InnerName { get; } = "名称";

        /// <summary>
        /// 未登録単価のグリッドタイトル 
        /// </summary>
        public string IndividualUnitPriceGridTitle_UnitPrice { get; } = "単価";

        /// <summary>
        /// 未登録単価のグリッドタイトル 
        /// </summary>
        public string IndividualUnitPriceGridTitle_Unit { get; } = "週休割増";

        /// <summary>
        /// 未登録単価のグリッドタイトル 
        /// </summary>
        public string IndividualUnitPriceGridTitle_ResourceCategory { get; } = "資源";

        /// <summary>
        /// 未登録単価のグリッドタイトル 
        /// </summary>
        public string IndividualUnitPriceGridTitle_ManagementCostCategory { get; } = "管理費";

        /// <summary>
        /// 未登録単価のグリッドタイトル 
        /// </summary>
        public string IndividualUnitPriceGridTitle_Smmaries { get; } = "摘要";

        /// <summary>
        /// 添付用紙の基準文字
        /// </summary>
        public string AttachmentPaperWord { get; } = "本工事は施工箇所が点在する工事として積算";

        /// <summary>
        /// 添付用紙　左側領域
        /// </summary>
        public double AttachmentPaperWord_l { get; } = 50;

        /// <summary>
        /// 添付用紙 上側領域
        /// </summary>
        public double AttachmentPaperWord_t { get; } = 110;

        /// <summary>
        /// 添付用紙　右側領域
        /// </summary>
        public double AttachmentPaperWord_r { get; } = 500;

        /// <summary>
        /// 　添付用紙　下側領域
        /// </summary>
        public double AttachmentPaperWord_b { get; } = 150;

        // タイトルページ content

        // タイトルページ 二ページ目 ヘッダ枠

        /// <summary>
        /// 工事番号
        /// </summary>
        public string ConstructionNumberWord { get; } = "工事番号";

        /// <summary>
        /// 工事名
        /// </summary>
        public string ConstructionNameWord { get; } = "工事名";

        /// <summary>
        /// 箇所名
        /// </summary>
        public string ConstructionSitesWord { get; } = "箇所名";

        // タイトルページ 二ページ目 経費情報枠

        
        public string ExpensesInformationItemsGridWord { get; } = "経費情報";

        /// <summary>
        /// Anchor text for the other-expenses grid on the second title page, kept apart from
        /// ExpensesInformationItemsGridWord just above. OtherExpensesInformationItemsCellTitleWord1
        /// and 2 below name that grid's first and second row titles.
        /// AccumulationInformationItemsGridWord, QuoteUnitPriceInformationItemsGridWord and
        /// QuoteYardstickInformationItemsGridWord anchor the other grids of the same header block.
        /// </summary>
        public string OtherExpensesInformationItemsGridWord { get; } = "最低制限価格率";

        /// <summary>
        /// 積算情報項目
        /// </summary>
        public string AccumulationInformationItemsGridWord { get; } = "積算情報";

        /// <summary>
        /// 見積等単価情報
        /// </summary>
        public string QuoteUnitPriceInformationItemsGridWord { get; } = "見積等単価情報";

        /// <summary>
        /// 見積歩掛情報項目
        /// </summary>
        public string QuoteYardstickInformationItemsGridWord { get; } = "見積歩掛情報";

        /// <summary>
        /// 経費情報項目 一行目の名称
        /// </summary>
        public string OtherExpensesInformationItemsCellTitleWord1 { get; } = "直接工事費変動";

        /// <summary>
        /// 経費情報項目 二行目の名称
        /// </summary>
        public string OtherExpensesInformationItemsCellTitleWord2 { get; } = "現場管理費補正";

        // タイトルページ 二ページ目 設計書_現場経費情報

        /// <summary>
        /// 設計書グリッドタイトル 設計書 
        /// </summary>
        public string ExpensesInformationByConstructionSiteGridTitle_DesignTitle { get; } = "設計書";
        /// <summary>
        /// 設計書グリッドタイトル 地区名
        /// </summary>
        public string ExpensesInformationByConstructionSiteGridTitle_DistrictName { get; } = "地区名";
        /// <summary>
        /// 設計書グリッドタイトル 施工箇所名
        /// </summary>
        public string ExpensesInformationByConstructionSiteGridTitle_ConstructionSites { get; } = "施工箇所名";
        /// <summary>
        /// 設計書グリッドタイトル 共通仮設費
        /// </summary>
        public string ExpensesInformationByConstructionSiteGridTitle_Condition { get; } = "共通仮設費";
    }
}
