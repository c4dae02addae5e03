/*
 * Loads an extracted XML file and its companion style XML, lets a reader for each requested format
 * kind try to read them, and keeps the kind whose reader reported the most successfully read
 * pages. The constructor then branches on that kind to one conversion method, which runs that
 * format's converters in a fixed order: overview and expenses, breakdowns, price tables, then
 * registered unit prices. Each converter's results are copied into the public properties, and its
 * success point is added to ParsePoint, so the score is the sum over every converter that ran. All
 * work happens inside the constructor, so the properties are final once it returns.
 */
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Entities;
using XMLParserLibrary.FormatCheckers;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Converter;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Converter;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Converter;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Converter;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader;

namespace XMLParserLibrary {
    /// <summary>
    /// AHPDFのXMLから変換を行うパーサークラスです
    /// </summary>
    public class AHPDFXMLParser : IAHPDFXMLParser {
        #region プロパティ

        /// <summary>
        /// 変換成功項目の割合
        /// </summary>
        public int ParsePoint { get; private set; }

        /// <summary>
        /// 書式種類
        /// </summary>
        public FormatKind.FormatKinds FormatKind { get; private set; }

        // Original XMLのパス
        public string OriginalPath { get; private set; }

        //変換した概要データ
        public OverViewEntity OverViewData { get; private set; }

        //単価取り扱い区分
        public CombineType CombineType { get; private set; }

        //経費項目データ配列
        public IEnumerable<ExpenseValueEntity> Expenses { get; private set; }

        //内訳明細データ配列
        public IEnumerable<UchiwakeEntity> UchiwakeDatas { get; private set; }

        //代価表データ配列
        public IEnumerable<DaikahyouEntity> DaikahyouDatas { get; private set; }

        //登録単価データ配列
        public IEnumerable<TourokutankaEntity> TourokutankaDatas { get; private set; }

        //積算数量データ配列
        public IEnumerable<SekisanSuuryoEntity> SekisanSuuryoDatas { get; private set; }

        //共通仮設費の率or積み上げ区分データ配列
        public IEnumerable<KanrihikubunEntity> KanrihikubunDatas { get; private set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// AHPDFXMLParserコンストラクタ
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="xmlPath"></param>
        public AHPDFXMLParser(string originalPath, string xmlPath, int[] formatKinds) {
            // An empty path or an empty kinds array stops construction here, so every property
            // keeps its default value and ParsePoint stays 0.
            if (string.IsNullOrEmpty(originalPath) || string.IsNullOrEmpty(xmlPath) || formatKinds.Length == 0) {
                return;
            }

            // Set before any conversion runs, because every converter below is built with
            // OriginalPath.
            this.OriginalPath = originalPath;

            // The style file sits beside the main file, for example "C:\work\a.xml" gives
            // "C:\work\a_style.xml"; a path without that extension has no style file. If either file
            // is missing or unreadable, GetXElement passes null on to the readers.
            var xmlStylePath = xmlPath.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? xmlPath.Substring(0, xmlPath.Length - 4) + "_style.xml" : null;

            //関数を呼び出して、条件に合致するようにアダプテーションした際のリーダーを持ってくる
            var result = this.AdaptedReader(GetXElement(xmlPath), GetXElement(xmlStylePath), formatKinds);

            // Recorded even when no conversion follows, so a document no reader could read reports
            // UNKNOWN, the starting kind in AdaptedReader.
            this.FormatKind = result.kind;

            //対応している場合は変換処理を呼び出す
            if (result.kind == FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKU_2017 && result.reader != null) {
                // AdaptedReader always sets kind and reader together in the same case, so each
                // as-cast yields the reader type that its conversion method expects; any unmatched
                // kind falls through to the else branch and leaves ParsePoint at 0.
                Convert_LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKU_2017(result.reader as AHPDFXMLMimenixDobokuReader);
            } else if (result.kind == FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKU_2021 && result.reader != null) {
                Convert_LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKU_2021(result.reader as AHPDFXMLMimenixDobokuItakuReader);
            } else if (result.kind == FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKUSUIDO_2023 && result.reader != null) {
                Convert_LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKUSUIDO_2023(result.reader as AHPDFXMLMimenixDobokuItakuSuidoReader);
            } else if (result.kind == FormatCheckers.FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023 && result.reader != null) {
                Convert_LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023(result.reader as AHPDFXMLLorrimexKendoReader);
            } else if (result.kind == FormatCheckers.FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDOKIGYOTYO_2023 && result.reader != null) {
                Convert_LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDOKIGYOTYO_2023(result.reader as AHPDFXMLLorrimexKendoKigyotyoReader);
            } else if (result.kind == FormatCheckers.FormatKind.FormatKinds.LORRIMEX_RENTARIX_DOBOKU_RENTARIXDOBOKU_2024 && result.reader != null) {
                Convert_LORRIMEX_RENTARIX_DOBOKU_RENTARIXDOBOKU_2024(result.reader as AHPDFXMLRentarixDobokuReader);
            } else {
                //未対応です
                this.ParsePoint = 0;
            }
        }

        #endregion

        /*
         * 以下為變換處理
         */
        #region 変換処理：横浜（土木・2017）
        
        /// <summary>
        /// 横浜（土木・2017）の変換処理
        /// </summary>
        /// <param name="mimenixDobokuReader"></param>
        void Convert_LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKU_2017(AHPDFXMLMimenixDobokuReader mimenixDobokuReader) {
            // A null reader leaves every data property unset and adds nothing to ParsePoint.
            if (mimenixDobokuReader == null) {
                return;
            }

            //概要書と経費明細書の変換
            var overViewConverter = new MimenixDobokuDefaultOverViewConverter(this.OriginalPath, mimenixDobokuReader);

            // For this format, a single converter produces both the overview and the expense items
            // from the whole reader.
            this.OverViewData = overViewConverter.OverViewData;

            this.Expenses = overViewConverter.Expenses;

            // Points are added, not assigned, so the final score is the sum of all four
            // converters; for example, points of 2, 3, 1 and 1 give ParsePoint 7.
            this.ParsePoint += overViewConverter.SuccessConvertPoint;



            //内訳の変換
            var uchiwakeConverter = new MimenixDobokuDefaultUchiwakeConverter(this.OriginalPath, mimenixDobokuReader);

            // The breakdown converter also reads from the whole reader rather than from one
            // section of it.
            this.UchiwakeDatas = uchiwakeConverter.UchiwakeElementDatas;

            this.ParsePoint += uchiwakeConverter.SuccessConvertPoint;

            //代価の変換
            var daikahyouConverter = new MimenixDobokuDefaultDaikahyouConverter(this.OriginalPath, mimenixDobokuReader.PriceTableDocumentElements);

            // The price-table converter receives only the reader's PriceTableDocumentElements, not
            // the reader itself.
            this.DaikahyouDatas = daikahyouConverter.DaikahyouDatas;

            this.ParsePoint += daikahyouConverter.SuccessConvertPoint;

            //登録単価の変換（歩掛り作成は実装しない）
            var tourokutankaConverter = new MimenixDobokuDefaultTourokutankaConverter(this.OriginalPath, mimenixDobokuReader.IndividualUnitPriceGridDocuments);

            // Registered unit prices come only from IndividualUnitPriceGridDocuments. CombineType
            // is never set on this path, so it keeps its default value.
            this.TourokutankaDatas = tourokutankaConverter.TourokutankaDatas;

            this.ParsePoint += tourokutankaConverter.SuccessConvertPoint;
        }
        #endregion

        #region 変換処理：横浜（土木工事標準積算基準2021）

        /// <summary>
        /// 横浜（土木工事標準積算基準2021）の変換処理
        /// </summary>
        /// <param name="mimenixDobokuItakuReader"></param>
        void Convert_LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKU_2021(AHPDFXMLMimenixDobokuItakuReader mimenixDobokuItakuReader) {
            // This method follows the same four-step order as the 2017 path, but uses the Itaku
            // converters; a null reader returns with nothing converted.
            if (mimenixDobokuItakuReader == null) {
                return;
            }

            //概要書と経費明細書の変換
            var overViewConverter = new MimenixDobokuItakuDefaultOverViewConverter(this.OriginalPath, mimenixDobokuItakuReader);

            // Overview and expenses again come from a single converter.
            this.OverViewData = overViewConverter.OverViewData;

            this.Expenses = overViewConverter.Expenses;

            // This adds to the score that starts at 0 in the constructor.
            this.ParsePoint += overViewConverter.SuccessConvertPoint;



            //内訳の変換
            var uchiwakeConverter = new MimenixDobokuItakuDefaultUchiwakeConverter(this.OriginalPath, mimenixDobokuItakuReader);

            // The breakdowns are taken from the converter's UchiwakeElementDatas collection.
            this.UchiwakeDatas = uchiwakeConverter.UchiwakeElementDatas;

            this.ParsePoint += uchiwakeConverter.SuccessConvertPoint;

            //代価の変換
            var daikahyouConverter = new MimenixDobokuItakuDefaultDaikahyouConverter(this.OriginalPath, mimenixDobokuItakuReader.PriceTableDocumentElements);

            // Only the reader's price-table elements are passed to this converter.
            this.DaikahyouDatas = daikahyouConverter.DaikahyouDatas;

            this.ParsePoint += daikahyouConverter.SuccessConvertPoint;

            //登録単価の変換（歩掛り作成は実装しない）
            var tourokutankaConverter = new MimenixDobokuItakuDefaultTourokutankaConverter(this.OriginalPath, mimenixDobokuItakuReader.IndividualUnitPriceGridDocuments);

            // Only the grid documents feed this step, and CombineType is left at its default value
            // here as well.
            this.TourokutankaDatas = tourokutankaConverter.TourokutankaDatas;

            this.ParsePoint += tourokutankaConverter.SuccessConvertPoint;
        }

        #endregion

        #region 変換処理：横浜（土木工事標準積算基準2023_水道）

        /// <summary>
        /// 横浜（土木工事標準積算基準2023_水道）の変換処理
        /// </summary>
        /// <param name="mimenixDobokuItakuSuidoReader"></param>
        void Convert_LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKUSUIDO_2023(AHPDFXMLMimenixDobokuItakuSuidoReader mimenixDobokuItakuSuidoReader) {
            // Returning on a null reader keeps all outputs unset and the score at 0.
            if (mimenixDobokuItakuSuidoReader == null) {
                return;
            }

            //概要書と経費明細書の変換
            var overViewConverter = new MimenixDobokuItakuSuidoDefaultOverViewConverter(this.OriginalPath, mimenixDobokuItakuSuidoReader);

            // The overview and breakdown converters on this path are the Suido-specific types.
            this.OverViewData = overViewConverter.OverViewData;

            this.Expenses = overViewConverter.Expenses;

            // The overview converter's points start the running total.
            this.ParsePoint += overViewConverter.SuccessConvertPoint;



            //内訳の変換
            var uchiwakeConverter = new MimenixDobokuItakuSuidoDefaultUchiwakeConverter(this.OriginalPath, mimenixDobokuItakuSuidoReader);

            // Breakdowns come from the Suido breakdown converter's UchiwakeElementDatas
            // collection.
            this.UchiwakeDatas = uchiwakeConverter.UchiwakeElementDatas;

            this.ParsePoint += uchiwakeConverter.SuccessConvertPoint;

            //代価の変換
            var daikahyouConverter = new MimenixDobokuItakuDefaultDaikahyouConverter(this.OriginalPath, mimenixDobokuItakuSuidoReader.PriceTableDocumentElements);

            // Price tables and unit prices reuse the 2021 Itaku converter types, fed from this
            // reader's own element collections.
            this.DaikahyouDatas = daikahyouConverter.DaikahyouDatas;

            this.ParsePoint += daikahyouConverter.SuccessConvertPoint;

            //登録単価の変換（歩掛り作成は実装しない）
            var tourokutankaConverter = new MimenixDobokuItakuDefaultTourokutankaConverter(this.OriginalPath, mimenixDobokuItakuSuidoReader.IndividualUnitPriceGridDocuments);

            // This is the last step, so once this score is added, ParsePoint is final.
            this.TourokutankaDatas = tourokutankaConverter.TourokutankaDatas;

            this.ParsePoint += tourokutankaConverter.SuccessConvertPoint;
        }

        #endregion

        #region 変換処理：神奈川県土木工事標準積算基準書(献策・機械土木編)2023
        /// <summary>
        /// 神奈川県土木工事標準積算基準書(献策・機械土木編)2023の変換処理
        /// </summary>
        /// <param name="lorrimexKendoReader"></param>
        void Convert_LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023(AHPDFXMLLorrimexKendoReader lorrimexKendoReader) {
            // A null reader leaves all outputs unset.
            if (lorrimexKendoReader == null) {
                return;
            }

            //概要書と経費明細書の変換
            var overViewConverter = new LorrimexKendoDefaultOverViewConverter(this.OriginalPath, lorrimexKendoReader);

            // As on the Mimenix paths, one converter supplies both the overview and the expenses.
            this.OverViewData = overViewConverter.OverViewData;

            this.Expenses = overViewConverter.Expenses;

            this.ParsePoint += overViewConverter.SuccessConvertPoint;



            //内訳の変換
            var uchiwakeConverter = new LorrimexKendoDefaultUchiwakeConverter(this.OriginalPath, lorrimexKendoReader);

            // The breakdown converter reads from the whole Kendo reader.
            this.UchiwakeDatas = uchiwakeConverter.UchiwakeElementDatas;

            this.ParsePoint += uchiwakeConverter.SuccessConvertPoint;

            //代価の変換
            var daikahyouConverter = new LorrimexKendoDefaultDaikahyouConverter(this.OriginalPath, lorrimexKendoReader);

            // Unlike the Mimenix paths, the price-table converter here is given the whole reader
            // instead of only its price-table elements.
            this.DaikahyouDatas = daikahyouConverter.DaikahyouDatas;

            this.ParsePoint += daikahyouConverter.SuccessConvertPoint;

            //登録単価の変換（歩掛り作成は実装しない）
            var tourokutankaConverter = new LorrimexKendoDefaultTourokutankaConverter(this.OriginalPath, lorrimexKendoReader.IndividualUnitPriceGridDocuments);

            // Unit prices still come only from the reader's IndividualUnitPriceGridDocuments.
            this.TourokutankaDatas = tourokutankaConverter.TourokutankaDatas;

            this.ParsePoint += tourokutankaConverter.SuccessConvertPoint;
        }

        #endregion

        #region 変換処理：神奈川県土木工事標準積算基準書(献策・機械土木編)2023_機関点検用

        // 神奈川県土木工事標準積算基準書(献策・機械土木編)2023_機関点検用の変換処理
        void Convert_LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDOKIGYOTYO_2023(AHPDFXMLLorrimexKendoKigyotyoReader lorrimexKendoReader) {
            // A null reader leaves all outputs unset.
            if (lorrimexKendoReader == null) {
                return;
            }

            //概要書の変換
            var overViewConverter = new LorrimexKendoKigyotyoDefaultOverViewConverter(this.OriginalPath, lorrimexKendoReader);

            // On this path the overview converter supplies only the overview; the expense items
            // come from a separate converter below.
            this.OverViewData = overViewConverter.OverViewData;

            this.ParsePoint += overViewConverter.SuccessConvertPoint;


            // 経費明細書の変換
            var expenseconverter = new LorrimexKendoKigyotyoDefaultExpenseConverter(this.OriginalPath, lorrimexKendoReader);

            // Expenses are taken from their own converter, which reads the whole reader.
            this.Expenses = expenseconverter.Expenses;

            // Only the expense converters on this path and the Rentarix path set CombineType; on
            // the other paths it keeps its default value.
            this.CombineType = expenseconverter.CombineType;

            this.ParsePoint += expenseconverter.SuccessConvertPoint;

            //内訳の変換
            var uchiwakeConverter = new LorrimexKendoKigyotyoDefaultUchiwakeConverter(this.OriginalPath, lorrimexKendoReader);

            // This breakdown converter exposes its results as UchiwakeDatas rather than
            // UchiwakeElementDatas.
            this.UchiwakeDatas = uchiwakeConverter.UchiwakeDatas;

            this.ParsePoint += uchiwakeConverter.SuccessConvertPoint;

            //代価の変換
            var daikahyouConverter = new LorrimexKendoKigyotyoDefaultDaikahyouConverter(this.OriginalPath, lorrimexKendoReader);

            // The price-table converter is given the whole reader.
            this.DaikahyouDatas = daikahyouConverter.DaikahyouDatas;

            this.ParsePoint += daikahyouConverter.SuccessConvertPoint;

            //登録単価の変換（歩掛り作成は実装しない）
            var tourokutankaConverter = new LorrimexKendoKigyotyoDefaultIndividualUnitPricesConverter(this.OriginalPath, lorrimexKendoReader.IndividualUnitPrices);

            // Unit prices come from the reader's IndividualUnitPrices collection and are returned
            // as IndividualUnitPriceDatas.
            this.TourokutankaDatas = tourokutankaConverter.IndividualUnitPriceDatas;

            this.ParsePoint += tourokutankaConverter.SuccessConvertPoint;
        }
        #endregion

        #region 川崎市建設局土木工事積算基準2024変換処理
        /// <summary>
        /// 変換処理：神奈川県川崎市土木工事積算基準(土木編)2024
        /// </summary>
        /// <param name="rentarixDobokuReader"></param>
        void Convert_LORRIMEX_RENTARIX_DOBOKU_RENTARIXDOBOKU_2024(AHPDFXMLRentarixDobokuReader rentarixDobokuReader) {
            // A null reader leaves all outputs unset.
            if (rentarixDobokuReader == null) {
                return;
            }

            //概要書の変換
            var overViewConverter = new RentarixDobokuDefaultOverViewConverter(this.OriginalPath, rentarixDobokuReader);
            // The overview is converted on its own, and expenses follow from a separate converter.
            this.OverViewData = overViewConverter.OverViewData;
            this.ParsePoint += overViewConverter.SuccessConvertPoint;

            //経費明細書の変換
            var expenseconverter = new RentarixDobokuDefaultExpenseConverter(this.OriginalPath, rentarixDobokuReader);
            // The expense converter also yields CombineType, which is copied out on the next line.
            this.Expenses = expenseconverter.Expenses;
            this.CombineType = expenseconverter.CombineType;
            this.ParsePoint += expenseconverter.SuccessConvertPoint;

            // 経費率区分を決める
            // もし項目でMatchしなければ、基準書選択となる
            var kanrihikubunKeihitaisyoIndex = 0;
            // This dictionary maps each expense-area word to a sequential index starting at 0. It
            // is shared by the breakdown and price-table converters, so it must be complete before
            // either one is built.
            var kanrihikubunKeiWordPair = new Dictionary<string, int>();

            // The data lists are checked first, so their words take the lowest indexes.
            if (rentarixDobokuReader.DataLists != null && rentarixDobokuReader.DataLists.Any()) {
                // Entries with a null or empty word are dropped. GroupBy keeps keys in order of
                // first appearance, so indexes follow document order.
                var dataListLandGroup = rentarixDobokuReader.DataLists
                    .Where(x => !string.IsNullOrEmpty(x.KeihitaisyouryouikiWord))
                    .GroupBy(x => x.KeihitaisyouryouikiWord);
                // A single distinct word adds nothing, which means one uniform area produces no
                // entries from this source.
                if (dataListLandGroup.Count() > 1) {
                    foreach (var keihitaisyouryouikiWordGroup in dataListLandGroup) {
                        // GroupBy keys are distinct, so Add cannot meet a duplicate key in this
                        // loop.
                        kanrihikubunKeiWordPair.Add(keihitaisyouryouikiWordGroup.Key, kanrihikubunKeihitaisyoIndex);
                        kanrihikubunKeihitaisyoIndex++;
                    }
                }
            }

            // Tree-document words continue numbering from wherever the data lists stopped.
            if (rentarixDobokuReader.TreeDocuments != null && rentarixDobokuReader.TreeDocuments.Any()) {
                // The same filtering and grouping are applied to the tree documents.
                var treeKeihitaisyouryouikiWordGroups =
                    rentarixDobokuReader.TreeDocuments.Where(x => !string.IsNullOrEmpty(x.KeihitaisyouryouikiWord))
                        .GroupBy(x => x.KeihitaisyouryouikiWord);

                // Again, a single distinct word in the trees contributes nothing.
                if (treeKeihitaisyouryouikiWordGroups.Count() > 1) {
                    foreach (var treeKeihitaisyouryouikiWordGroup in treeKeihitaisyouryouikiWordGroups) {
                        // Words already taken from the data lists keep their existing index and
                        // are skipped. For example, list words A, A, B give A:0 and B:1, then tree
                        // words B, C add only C:2. If the lists had only A, the trees' B and C
                        // would instead become B:0 and C:1.
                        if (!kanrihikubunKeiWordPair.Any(x => x.Key == treeKeihitaisyouryouikiWordGroup.Key)) {
                            // The Any check prevents a duplicate key, so Add cannot throw here.
                            kanrihikubunKeiWordPair.Add(treeKeihitaisyouryouikiWordGroup.Key, kanrihikubunKeihitaisyoIndex);
                            kanrihikubunKeihitaisyoIndex++;
                        }
                    }
                }
            }

            //内訳の変換
            var uchiwakeConverter = new RentarixDobokuDefaultUchiwakeConverter(this.OriginalPath, rentarixDobokuReader, kanrihikubunKeiWordPair);
            // The breakdown converter receives the word-to-index map, which may be empty.
            this.UchiwakeDatas = uchiwakeConverter.UchiwakeDatas;
            this.ParsePoint += uchiwakeConverter.SuccessConvertPoint;

            //代価の変換
            var daikahyouConverter = new RentarixDobokuDefaultDaikahyouConverter(this.OriginalPath, rentarixDobokuReader, kanrihikubunKeiWordPair, uchiwakeConverter.LinkDataLists);
            this.DaikahyouDatas = daikahyouConverter.DaikahyouDatas;
            this.ParsePoint += daikahyouConverter.SuccessConvertPoint;

            // 登録単価の変換
            var tourokutankaConverter = new RentarixDobokuDefaultIndividualUnitPricesConverter(this.OriginalPath, rentarixDobokuReader);
            // Registered unit prices are read from the whole reader and come back as
            // IndividualUnitPriceDatas.
            this.TourokutankaDatas = tourokutankaConverter.IndividualUnitPriceDatas;
            this.ParsePoint += tourokutankaConverter.SuccessConvertPoint;
        }
        #endregion

        #region Helper Method

        /// <summary>
        /// XElmenetを取得(ロードエラーが起きたらNull返し)
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>XElement or NULL</returns>
        XElement GetXElement(string path) {
            XElement xElement;

            try {
                // Any failure while loading throws and is turned into null, whether the file is
                // missing, cannot be read or holds malformed XML, so the caller cannot tell these
                // cases apart.
                xElement = XElement.Load(path, LoadOptions.None);
            } catch {
                return null;
            }

            return xElement;
        }

        /// <summary>
        /// 適合するリーダーを返します
        /// </summary>
        /// <param name="xElement">対象XElement</param>
        /// <param name="formatKinds">フォーマット種類</param>
        /// <returns>FormatKinds and IReaderのタプル</returns>
        (FormatKind.FormatKinds kind, IReader reader) AdaptedReader(XElement xElement, XElement xElementStyle, int[] formatKinds) {
            // If no reader reads at least one page, UNKNOWN and a null reader are returned
            // together.
            var resultKind = FormatCheckers.FormatKind.FormatKinds.UNKNOWN;
            IReader resultReader = null;

            // This holds the highest page count seen so far, and each new candidate must strictly
            // exceed it to win.
            var readSuccessCount = 0;

            // Kinds are tried in the order given, and because the comparison is strict, the
            // earliest kind wins a tie. For example, kinds X, Y, Z reading 3, 5 and 5 pages select
            // Y. A kind repeated in the array is simply read again.
            foreach (var kind in formatKinds) {
                try {
                    // Each int is compared with the enum values cast to int.
                    switch (kind) {

                        #region 横浜土木・テンプレートで対応よな
                        case (int)FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKU_2017: {
                                // The Mimenix and Kendo readers receive both the main tree and
                                // the style tree, either of which may be null.
                                var reader = new AHPDFXMLMimenixDobokuReader(xElement, xElementStyle);

                                // A reader that read zero pages is never selected, even when it is
                                // the only candidate.
                                if (reader.SuccessReadPage != 0) {
                                    if (readSuccessCount < reader.SuccessReadPage) {
                                        readSuccessCount = reader.SuccessReadPage;

                                        resultKind = FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKU_2017;
                                        resultReader = reader;
                                    }
                                }

                            }
                            break;
                        #endregion

                        #region 横浜土木・土木工事標準積算基準書2021
                        case (int)FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKU_2021: {
                                // This case follows the same selection rule with the 2021 Itaku
                                // reader.
                                var reader = new AHPDFXMLMimenixDobokuItakuReader(xElement, xElementStyle);

                                if (reader.SuccessReadPage != 0) {
                                    if (readSuccessCount < reader.SuccessReadPage) {
                                        readSuccessCount = reader.SuccessReadPage;

                                        resultKind = FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKU_2021;
                                        resultReader = reader;
                                    }
                                }
                            }
                            break;
                        #endregion

                        #region 横浜土木・土木工事標準積算基準書2023_水道用
                        case (int)FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKUSUIDO_2023: {
                                // This case follows the same rule with the Suido reader, which is
                                // also given the style tree.
                                var reader = new AHPDFXMLMimenixDobokuItakuSuidoReader(xElement, xElementStyle);

                                if (reader.SuccessReadPage != 0) {
                                    if (readSuccessCount < reader.SuccessReadPage) {
                                        readSuccessCount = reader.SuccessReadPage;

                                        resultKind = FormatCheckers.FormatKind.FormatKinds.LORRIMEX_MIMENIX_DOBOKU_MIMENIXDOBOKUITAKUSUIDO_2023;
                                        resultReader = reader;
                                    }
                                }
                            }
                            break;
                        #endregion

                        #region 神奈川県土木工事標準積算基準書(献策・機械土木編)2023
                        case (int)FormatCheckers.FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023: {
                                // The Kendo reader is likewise built from both trees.
                                var reader = new AHPDFXMLLorrimexKendoReader(xElement, xElementStyle);

                                if (reader.SuccessReadPage != 0) {
                                    if (readSuccessCount < reader.SuccessReadPage) {
                                        readSuccessCount = reader.SuccessReadPage;

                                        resultKind = FormatCheckers.FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDO_2023;
                                        resultReader = reader;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region 神奈川県土木工事標準積算基準書(献策・機械土木編)2023_機関点検用
                        case (int)FormatCheckers.FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDOKIGYOTYO_2023: {
                                // This reader is built from the main tree only, so the style XML
                                // plays no part in its score.
                                var reader = new AHPDFXMLLorrimexKendoKigyotyoReader(xElement);

                                if (reader.SuccessReadPage != 0) {
                                    if (readSuccessCount < reader.SuccessReadPage) {
                                        readSuccessCount = reader.SuccessReadPage;

                                        resultKind = FormatCheckers.FormatKind.FormatKinds.LORRIMEX_LORRIMEX_DOBOKU_LORRIMEXKENDOKIGYOTYO_2023;
                                        resultReader = reader;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region 神奈川県川崎市土木工事積算基準書(土木編)2024
                        case (int)FormatCheckers.FormatKind.FormatKinds.LORRIMEX_RENTARIX_DOBOKU_RENTARIXDOBOKU_2024: {
                                // The Rentarix reader is also built from the main tree only.
                                var reader = new AHPDFXMLRentarixDobokuReader(xElement);

                                if (reader.SuccessReadPage != 0) {
                                    if (readSuccessCount < reader.SuccessReadPage) {
                                        readSuccessCount = reader.SuccessReadPage;

                                        resultKind = FormatCheckers.FormatKind.FormatKinds.LORRIMEX_RENTARIX_DOBOKU_RENTARIXDOBOKU_2024;
                                        resultReader = reader;
                                    }
                                }
                            }
                            break;
                        #endregion
                        
                        default:
                            // An int that matches no case builds no reader and is skipped.
                            continue;
                    }

                } catch {
                    // An exception from any reader's constructor only skips that kind, so the
                    // remaining kinds are still tried and the current best result is kept.
                    continue;
                }
            }

            // Returned as a named tuple, so the constructor can read result.kind and
            // result.reader.
            return (resultKind, resultReader);
        }
        #endregion
    }
}
