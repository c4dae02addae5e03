/*
 * Supplies the fixed Japanese words, mark characters and regular-expression patterns that the
 * converter compares with text taken from the estimate XML. They are grouped for breakdown pages,
 * for unit-price tables, and for both. Every member except LinkCodeWordRegexPattern is a get-only
 * property with an initialiser and cannot be reassigned; that one forwards a formatting class's
 * pattern on each read. The bracket pattern is lazy, so 「[1,2]」 yields 「1,2」 in its middle group,
 * which splits on the comma char into 「1」 and 「2」. The 【】 value pattern uses lookarounds, so
 * matching 「【1.05】」 returns just 「1.05」.
 */
using Privizo.Common.Format;
using XMLParserLibrary;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Converter
{
  /// <summary>
  /// 神奈川県 一般土木 PDFから変換したXMLの解析設定ファイル
  /// </summary>
  internal class LorrimexKendoConverterConf
  {
    /// <summary>
    /// リンク情報抽出正規表現パターン
    /// </summary>
    public string LinkCodeWordRegexPattern => PrivizoFormating.LineReplaceTargetPattern;

    #region 共通単語
    /// <summary>
    /// 西暦へ変換する際に必要な「令和｜平成...」を含む単語
    /// </summary>
    public string[] EraNameWords { get; } = new string[] { "令和", "平成" };

    #endregion

    #region 内訳書の単語

    /// <summary>
    /// 「共通仮設費計」を含む単語
    /// </summary>
    public string KyoutsukasetsuhiKei { get; } = "共通仮設費計";

    /// <summary>
    /// 「スクラップ評価額」を含む単語
    /// </summary>
    public string Scrap { get; } = "スクラップ評価額";

    /// <summary>
    /// 三定歩掛を除く対象外の単語
    /// </summary>
    public string[] SkipWords { get; } = new string[] { "率分" };
    #endregion

    #region 単価表の単語

    /// <summary>
    /// 内訳書を含む単語(下位内訳書の解析時に除去するために定義)
    /// </summary>
    public string TitleCategoryClassification { get; } = "内訳書";

    /// <summary>
    /// 「下位内訳書」を含む単語
    /// </summary>
    public string TitleCategoryLowerClassification { get; } = "下位内訳書";

    /// <summary>
    /// 「下位内訳書」を含む単語
    /// </summary>
    public string TitleCategoryLowerClassificationAbbreviation { get; } = "下内";

    /// <summary>
    /// 単価表を含む単語
    /// </summary>
    public string TankahyouWord { get; } = "単価表";

    /// <summary>
    /// 合計を含む単語
    /// </summary>
    public string TotalWord { get; } = "合計";

    /// <summary>
    /// 「諸雑費」を含む単語
    /// </summary>
    public string ShozappiWord { get; } = "諸雑費";

    /// <summary>
    /// 「Σ」を含む単語
    /// </summary>
    public string ShozappiSumWord { get; } = "Σ";

    /// <summary>
    /// 「＊」を含む単語
    /// </summary>
    public string ShozappiMultiplicationWord { get; } = "＊";

    /// <summary>
    /// 「％」を含む単語
    /// </summary>
    public string ShozappiUnitPercentWord { get; } = "％";

    /// <summary>
    /// 「（率＋まるめ）
    /// </summary>
    public string ShozappiRitsuMarumeWord { get; } = "（率＋まるめ）";

    /// <summary>
    /// 「（まるめ）」
    /// </summary>
    public string ShozappiMarumeWord { get; } = "（まるめ）";

    /// <summary>
    /// 「（率）」
    /// </summary>
    public string ShozappiRitsuWord { get; } = "（率）";

    /// <summary>
    /// 経費の単語
    /// </summary>
    public string[] ExpenseAreaWords { get; } = new string[] { "直接工事費計", "共通仮設費計", "純工事費", "工事原価", "工事価格", "消費税", "本工事費計"};

    /// <summary>
    /// 「実数入力」を含む単語
    /// </summary>
    public string RealNumberInputWord { get; } = "実数入力";

    /// <summary>
    /// 「実数入力」以外の除外ワード
    /// </summary>
    public string[] NotRealNumberInputWords { get; } = new string[] { "上", "下", "超", "未", "層", "当", "巻" };

    /// <summary>
    /// 諸雑費マーク
    /// </summary>
    public string SyozappiSyuukeiMark { get; } = @"(\[)(.+?)(\])";

    /// <summary>
    /// ]複数ある場合の区切り文字
    /// </summary>
    public char SyozappiSyuukeiSplitMark { get; } = ',';

    /// <summary>
    /// 補正を含む単語
    /// </summary>
    public string HoseiString { get; } = @"(\【)(.+?)(\】)";

    /// <summary>
    /// 補正値取得
    /// </summary>
    public string GetHoseiValueRegex { get; } = @"(?<=[【]).*?(?=[】])";
    #endregion

    #region 単価表および内訳書の単語

    /// <summary>
    /// 除外ワード1
    /// </summary>
    public string RemoveCodeWord1 { get; } = "（週休賃料）";

    /// <summary>
    /// 除外ワード2
    /// </summary>
    public string RemoveCodeWord2 { get; } = "（週休労務）";

    /// <summary>
    /// 週休補正対象外および週休 補正率対象外の場合に、本来対象のコードに記述される文言
    /// </summary>
    public string IsNotSiteClosingCorrectionTargetRegexPattern { get; } = @"週休.日補正.対象外|週休.日補正対象外";

    /// <summary>
    /// 対象コードの基本情報リストに含まれる「市場単価」
    /// </summary>
    public string ResourceCategoryWord1 { get; } = "市場単価";

    /// <summary>
    /// 対象コードの基本情報リストに含まれる「資材単価」
    /// </summary>
    public string ResourceCategoryWord2 { get; } = "資材単価";

    /// <summary>
    /// 対象コードの基本情報リストに含まれる「仮設材単価等」
    /// </summary>
    public string ResourceCategoryWord3 { get; } = "仮設材単価等";

    /// <summary>
    /// 対象コードの基本情報リストに含まれる「損料」
    /// </summary>
    public string ResourceCategoryWord4 { get; } = "損料";

    /// <summary>
    /// 対象コードの基本情報リストに含まれる「スクラップ」
    /// </summary>
    public string ResourceCategoryWord5 { get; } = "スクラップ";

    /// <summary>
    /// 対象コードの基本情報リストに含まれる「支給品」
    /// </summary>
    public string ResourceCategoryWord6 { get; } = "支給品";

    /// <summary>
    /// 対象コードの基本情報リストに含まれる「労務」
    /// </summary>
    public string ResourceCategoryWord7 { get; } = "労務";

    /// <summary>
    /// 管理費の区分
    /// </summary>
    public string[] ManagementCostCategory_1 { get; } = new string[] { "現場、一般対象", "現場､一般対象" };

    /// <summary>
    /// Lists the wording with both the ideographic comma 「、」 and the half-width 「､」, so the text is
    /// recognised whichever comma the converted PDF carries. ManagementCostCategory_1 above follows
    /// the same rule.
    /// </summary>
    public string[] ManagementCostCategory_2 { get; } = new string[] { "工事、一般対象", "工事､一般対象" };

    /// <summary>
    /// Holds a single spelling yet stays a string array, so every category can be tested by the
    /// same loop over its entries.
    /// </summary>
    public string[] ManagementCostCategory_5 { get; } = new string[] { "一般のみ対象" };

    /// <summary>
    /// Both commas vary together here. A phrase mixing 「、」 and 「､」 matches neither entry when
    /// compared whole.
    /// </summary>
    public string[] ManagementCostCategory_7 { get; } = new string[] { "現場、間接、一般対象", "現場､間接､一般対象" };

    /// <summary>
    /// Holds one short word, so it has no comma variants to list.
    /// </summary>
    public string[] ManagementCostCategory_8 { get; } = new string[] { "技術" };

    /// <summary>
    /// The phrase contains no comma, so one spelling covers it.
    /// </summary>
    public string[] ManagementCostCategory_9 { get; } = new string[] { "全間接費対象外" };

    /// <summary>
    /// Holds one comma-free phrase, kept as an array like the others.
    /// </summary>
    public string[] ManagementCostCategory_T { get; } = new string[] { "処分費対象" };

    /// <summary>
    /// K1 names a single cost followed by 「のみ」, so its text never equals K3, which joins two costs.
    /// </summary>
    public string[] ManagementCostCategory_K1 { get; } = new string[] { "共通仮設費のみ" };

    /// <summary>
    /// K2 mirrors K1 for the other cost, and also uses 「のみ」 to stay distinct from K3.
    /// </summary>
    public string[] ManagementCostCategory_K2 { get; } = new string[] { "現場管理費のみ" };

    /// <summary>
    /// Joins the two costs that K1 and K2 name singly, listed once per comma form.
    /// </summary>
    public string[] ManagementCostCategory_K3 { get; } = new string[] { "共通仮設費、現場管理費", "共通仮設費､現場管理費" };

    /// <summary>
    /// Pairs the first cost with a different one than K3 does, again in both comma forms.
    /// </summary>
    public string[] ManagementCostCategory_K4 { get; } = new string[] { "共通仮設費、一般管理費", "共通仮設費､一般管理費" };

    /// <summary>
    /// Holds a single katakana word with no variants.
    /// </summary>
    public string[] ManagementCostCategory_U { get; } = new string[] { "トンネル" };

    /// <summary>
    /// Holds a single word, the last category in this list.
    /// </summary>
    public string[] ManagementCostCategory_H { get; } = new string[] { "管材費" };
    #endregion

  }
}
