/*
 * Loads a fixed-layout workbook of rounding settings into typed entities. The constructor opens
 * the file with ClosedXML and runs IsValidFormat, which checks the sheet count and the header
 * labels on sheets found by position. It then calls one reader per sheet; each reader finds its
 * sheet by name and turns cells into elements. Finally it runs the data check, and a failure of
 * either check throws. The list readers walk the rows downward, carrying category labels from
 * earlier rows until a new label appears, and use the Convert helpers to map cell text to code
 * strings and enum values. All parsing happens inside the constructor, so every property is filled
 * before it returns.
 */
using ClosedXML.Excel;
using Privizo.Elements;
using Privizo.Elements.Bases;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels.Bases;
using Privizo.MasterMaintenance.Excels.RoundSetting.Entities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.MasterMaintenance.Excels.RoundSetting
{
	/// <summary>
	/// Built only through its constructor. Each public property has a private setter and is
	/// assigned once there, so an instance holds what the workbook contained when it was read.
	/// </summary>
	public sealed class RoundSettingExcel : BaseExcel
	{
		#region Properties
		/// <summary>
		/// Code, name, detailed-setting flag and remarks, taken from B1 to B4 of the first sheet.
		/// </summary>
		public BasicInformationEntity BasicInformation { get; private set; }
		/// <summary>
		/// Divide-level flag, the two divide levels, and one rounding entry for each row of the 内訳
		/// sheet from row 8 down.
		/// </summary>
		public ClassificationEntity Classification { get; private set; }
		/// <summary>
		/// One rounding entry for each row of the 歩掛 sheet from row 3 down, each tagged with
		/// category code "2".
		/// </summary>
		public YardstickEntity Yardstick { get; private set; }
		/// <summary>
		/// One rounding entry for each row of the 機械運転単価表 sheet from row 3 down, with an extra
		/// fourth category level from column D.
		/// </summary>
		public MachineOperationEntity MachineOperation { get; private set; }
		/// <summary>
		/// One rounding entry for each row of the 施工パッケージ sheet from row 3 down, keyed by the raw
		/// text of column A.
		/// </summary>
		public ConstructionPackageEntity ConstructionPackage { get; private set; }
		/// <summary>
		/// Rounding entries from the 市場単価 sheet, handed to the entity as an array.
		/// </summary>
		public MarketUnitPriceEntity MarketUnitPrice { get; private set; }
		/// <summary>
		/// The single rounding setting read from row 3 of the 単価補正 sheet.
		/// </summary>
		public UnitPriceCorrectionRoundSettingEntity UnitPriceCorrection { get; private set; }
		/// <summary>
		/// Four switches read from column B of the その他 sheet.
		/// </summary>
		public OtherEntity Other { get; private set; }
		#endregion

		#region Constructor
		/// <summary>
		/// The path and version go to the base class. ExcelFilePath, FormatErrors and the
		/// error-string helpers used below come from there.
		/// </summary>
		public RoundSettingExcel(FilePathElement excelFilePath, RoundSettingExcelVersion excelVersion) : base(excelFilePath, excelVersion)
		{
			// The using block disposes the workbook both on success and when either check throws,
			// so the file handle is released on every path out of the constructor.
			using (XLWorkbook workbook = new XLWorkbook(ExcelFilePath.Value))
			{
				// フォーマットの検証
				if (!IsValidFormat(workbook))
				{
					// Reading starts only after the layout matches. The readers address cells by
					// fixed row and column numbers, so on a different layout they would pick up
					// unrelated values.
					throw new Exception(GetFormatErrorString());
				}

				// 基本情報シートの読込み
				BasicInformation = ReadBasicInformationSheet(workbook);

				// 内訳シートの読込み
				Classification = ReadClassificationSheet(workbook);

				// 歩掛シートの読込み
				Yardstick = ReadYardstickSheet(workbook);

				// 機械運転単価表シートの読込み
				MachineOperation = ReadMachineOperationSheet(workbook);

				// 施工パッケージシートの読込み
				ConstructionPackage = ReadConstructionPackageSheet(workbook);

				// 市場単価シートの読込み
				MarketUnitPrice = ReadMarketUnitPriceSheet(workbook);

				// 単価補正シートの読込み
				UnitPriceCorrection = ReadUnitPriceCorrectionSheet(workbook);

				// その他シートの読込み
				Other = ReadOtherSheet(workbook);

				// データ項目の検証
				if (!IsValidData())
				{
					// Reached when IsValidData fails. That check runs only after all eight
					// properties have been assigned, and the exception carries the text from
					// GetDataErrorString.
					throw new Exception(GetDataErrorString());
				}
			}
		}
		#endregion

		#region private検証系
		/// <summary>
		/// フォーマットの検証
		/// </summary>
		/// <param name="workbook"></param>
		/// <returns></returns>
		private bool IsValidFormat(XLWorkbook workbook)
		{
			// シート数確認
			if (!IsValidSheetCount(workbook, 10))
			{
				// Returns before any sheet is fetched by position when the sheet-count check
				// against 10 fails.
				return false;
			}

			// 1シート目 基本情報
			{
				// Sheets are fetched here by 1-based position, while the readers fetch them by
				// name. The layout each reader assumes therefore depends on both the order and the
				// names checked in this method.
				IXLWorksheet worksheetBasicInformation = workbook.Worksheet(1);
				SheetNameChecker(worksheetBasicInformation, "基本情報");
				// The A1 to A4 labels sit beside the four values ReadBasicInformationSheet takes
				// from B1 to B4.
				FormatChecker(worksheetBasicInformation.Cell("A1"), "端数設定コード");
				FormatChecker(worksheetBasicInformation.Cell("A2"), "端数設定名称");
				FormatChecker(worksheetBasicInformation.Cell("A3"), "詳細設定");
				FormatChecker(worksheetBasicInformation.Cell("A4"), "備考");
			}

			// 2シート目 内訳
			{
				IXLWorksheet worksheetClassification = workbook.Worksheet(2);
				SheetNameChecker(worksheetClassification, "内訳");
				// The labels in A2 to A4 sit beside the divide-level flag and the two levels that
				// ReadClassificationSheet reads from B2, B3 and B4.
				FormatChecker(worksheetClassification.Cell("A2"), "分割レベル有無");
				FormatChecker(worksheetClassification.Cell("A3"), "直接工事費 分割レベル");
				FormatChecker(worksheetClassification.Cell("A4"), "共通仮設費 分割レベル");
				FormatChecker(worksheetClassification.Cell("F6"), "円止め");
				FormatChecker(worksheetClassification.Cell("I6"), "有効数字");
				FormatChecker(worksheetClassification.Cell("L6"), "丸め");
				FormatChecker(worksheetClassification.Cell("F7"), "有無");
				FormatChecker(worksheetClassification.Cell("G7"), "桁数");
				FormatChecker(worksheetClassification.Cell("H7"), "方法");
				FormatChecker(worksheetClassification.Cell("I7"), "有無");
				FormatChecker(worksheetClassification.Cell("J7"), "桁数");
				FormatChecker(worksheetClassification.Cell("K7"), "方法");
				FormatChecker(worksheetClassification.Cell("L7"), "桁数");
				FormatChecker(worksheetClassification.Cell("M7"), "方法");
				// Columns A to E from row 8 form the category tree the reader walks. Each label is
				// checked only on the row where it first appears, because the rows below leave
				// that cell blank and the reader carries the value down.
				FormatChecker(worksheetClassification.Cell("A8"), "タイトル");
				FormatChecker(worksheetClassification.Cell("B8"), "分割レベル有");
				FormatChecker(worksheetClassification.Cell("C8"), "直接工事費");
				FormatChecker(worksheetClassification.Cell("D8"), "分割レベル以下");
				FormatChecker(worksheetClassification.Cell("E8"), "単価");
				FormatChecker(worksheetClassification.Cell("E9"), "諸雑費(まるめ)");
				FormatChecker(worksheetClassification.Cell("E10"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetClassification.Cell("D11"), "分割レベルを超える");
				FormatChecker(worksheetClassification.Cell("E11"), "単価");
				FormatChecker(worksheetClassification.Cell("E12"), "諸雑費(まるめ)");
				FormatChecker(worksheetClassification.Cell("E13"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetClassification.Cell("C14"), "共通仮設費");
				FormatChecker(worksheetClassification.Cell("D14"), "分割レベル以下");
				FormatChecker(worksheetClassification.Cell("E14"), "単価");
				FormatChecker(worksheetClassification.Cell("E15"), "諸雑費(まるめ)");
				FormatChecker(worksheetClassification.Cell("E16"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetClassification.Cell("D17"), "分割レベルを超える");
				FormatChecker(worksheetClassification.Cell("E17"), "単価");
				FormatChecker(worksheetClassification.Cell("E18"), "諸雑費(まるめ)");
				FormatChecker(worksheetClassification.Cell("E19"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetClassification.Cell("B20"), "分割レベル無");
				FormatChecker(worksheetClassification.Cell("E20"), "単価");
				FormatChecker(worksheetClassification.Cell("E21"), "諸雑費(まるめ)");
				FormatChecker(worksheetClassification.Cell("E22"), "諸雑費(率＋まるめ)");
				// 明細 in A23 starts a new top-level branch. At row 23 the reader therefore resets
				// every deeper category, so the entry does not inherit 分割レベル無 from rows 20 to 22.
				FormatChecker(worksheetClassification.Cell("A23"), "明細");
				FormatChecker(worksheetClassification.Cell("E23"), "単価");
				FormatChecker(worksheetClassification.Cell("E24"), "金額");
			}

			// 3シート目 歩掛
			{
				IXLWorksheet worksheetYardstick = workbook.Worksheet(3);
				SheetNameChecker(worksheetYardstick, "歩掛");
				// Groups start at D, G and J here, because only columns A to C hold categories on
				// this sheet.
				FormatChecker(worksheetYardstick.Cell("A1"), "代価表タイプ");
				FormatChecker(worksheetYardstick.Cell("D1"), "円止め");
				FormatChecker(worksheetYardstick.Cell("G1"), "有効数字");
				FormatChecker(worksheetYardstick.Cell("J1"), "丸め");
				FormatChecker(worksheetYardstick.Cell("D2"), "有無");
				FormatChecker(worksheetYardstick.Cell("E2"), "桁数");
				FormatChecker(worksheetYardstick.Cell("F2"), "方法");
				FormatChecker(worksheetYardstick.Cell("G2"), "有無");
				FormatChecker(worksheetYardstick.Cell("H2"), "桁数");
				FormatChecker(worksheetYardstick.Cell("I2"), "方法");
				FormatChecker(worksheetYardstick.Cell("J2"), "桁数");
				FormatChecker(worksheetYardstick.Cell("K2"), "方法");
				// Column A names the price-table type. Each type opens a six-row block, at rows 3,
				// 9 and 15, and ConvertCategory02ToNumberString maps it to "1", "2" or "3".
				FormatChecker(worksheetYardstick.Cell("A3"), "デフォルト");
				FormatChecker(worksheetYardstick.Cell("B3"), "タイトル");
				FormatChecker(worksheetYardstick.Cell("C3"), "単価");
				FormatChecker(worksheetYardstick.Cell("C4"), "諸雑費(まるめ)");
				FormatChecker(worksheetYardstick.Cell("C5"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetYardstick.Cell("B6"), "明細");
				FormatChecker(worksheetYardstick.Cell("C6"), "数量");
				FormatChecker(worksheetYardstick.Cell("C7"), "単価");
				FormatChecker(worksheetYardstick.Cell("C8"), "金額");
				FormatChecker(worksheetYardstick.Cell("A9"), "農水");
				FormatChecker(worksheetYardstick.Cell("B9"), "タイトル");
				FormatChecker(worksheetYardstick.Cell("C9"), "単価");
				FormatChecker(worksheetYardstick.Cell("C10"), "諸雑費(まるめ)");
				FormatChecker(worksheetYardstick.Cell("C11"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetYardstick.Cell("B12"), "明細");
				FormatChecker(worksheetYardstick.Cell("C12"), "数量");
				FormatChecker(worksheetYardstick.Cell("C13"), "単価");
				FormatChecker(worksheetYardstick.Cell("C14"), "金額");
				FormatChecker(worksheetYardstick.Cell("A15"), "上水");
				FormatChecker(worksheetYardstick.Cell("B15"), "タイトル");
				FormatChecker(worksheetYardstick.Cell("C15"), "単価");
				FormatChecker(worksheetYardstick.Cell("C16"), "諸雑費(まるめ)");
				FormatChecker(worksheetYardstick.Cell("C17"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetYardstick.Cell("B18"), "明細");
				FormatChecker(worksheetYardstick.Cell("C18"), "数量");
				FormatChecker(worksheetYardstick.Cell("C19"), "単価");
				FormatChecker(worksheetYardstick.Cell("C20"), "金額");
			}

			// 4シート目 機械運転単価表
			{
				IXLWorksheet worksheetMachineOperation = workbook.Worksheet(4);
				SheetNameChecker(worksheetMachineOperation, "機械運転単価表");
				FormatChecker(worksheetMachineOperation.Cell("A1"), "代価表タイプ");
				// Groups start one column later than on 歩掛 (E, H, K) because column D carries a
				// fourth category level.
				FormatChecker(worksheetMachineOperation.Cell("E1"), "円止め");
				FormatChecker(worksheetMachineOperation.Cell("H1"), "有効数字");
				FormatChecker(worksheetMachineOperation.Cell("K1"), "丸め");
				FormatChecker(worksheetMachineOperation.Cell("E2"), "有無");
				FormatChecker(worksheetMachineOperation.Cell("F2"), "桁数");
				FormatChecker(worksheetMachineOperation.Cell("G2"), "方法");
				FormatChecker(worksheetMachineOperation.Cell("H2"), "有無");
				FormatChecker(worksheetMachineOperation.Cell("I2"), "桁数");
				FormatChecker(worksheetMachineOperation.Cell("J2"), "方法");
				FormatChecker(worksheetMachineOperation.Cell("K2"), "桁数");
				FormatChecker(worksheetMachineOperation.Cell("L2"), "方法");
				FormatChecker(worksheetMachineOperation.Cell("A3"), "デフォルト");
				FormatChecker(worksheetMachineOperation.Cell("B3"), "タイトル");
				FormatChecker(worksheetMachineOperation.Cell("C3"), "単価");
				FormatChecker(worksheetMachineOperation.Cell("C4"), "諸雑費(まるめ)");
				FormatChecker(worksheetMachineOperation.Cell("C5"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetMachineOperation.Cell("B6"), "明細");
				FormatChecker(worksheetMachineOperation.Cell("C6"), "数量");
				// D6 to D9 are read by ConvertCategory08ToNumberString as codes "1" to "4". All
				// four rows share the 数量 label from C6 because the reader carries column C down.
				// Blocks here are nine rows long, at rows 3, 12 and 21.
				FormatChecker(worksheetMachineOperation.Cell("D6"), "損料");
				FormatChecker(worksheetMachineOperation.Cell("D7"), "損耗費");
				FormatChecker(worksheetMachineOperation.Cell("D8"), "労務費");
				FormatChecker(worksheetMachineOperation.Cell("D9"), "それ以外");
				FormatChecker(worksheetMachineOperation.Cell("C10"), "単価");
				FormatChecker(worksheetMachineOperation.Cell("C11"), "金額");
				FormatChecker(worksheetMachineOperation.Cell("A12"), "農水");
				FormatChecker(worksheetMachineOperation.Cell("B12"), "タイトル");
				FormatChecker(worksheetMachineOperation.Cell("C12"), "単価");
				FormatChecker(worksheetMachineOperation.Cell("C13"), "諸雑費(まるめ)");
				FormatChecker(worksheetMachineOperation.Cell("C14"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetMachineOperation.Cell("B15"), "明細");
				FormatChecker(worksheetMachineOperation.Cell("C15"), "数量");
				FormatChecker(worksheetMachineOperation.Cell("D15"), "損料");
				FormatChecker(worksheetMachineOperation.Cell("D16"), "損耗費");
				FormatChecker(worksheetMachineOperation.Cell("D17"), "労務費");
				FormatChecker(worksheetMachineOperation.Cell("D18"), "それ以外");
				FormatChecker(worksheetMachineOperation.Cell("C19"), "単価");
				FormatChecker(worksheetMachineOperation.Cell("C20"), "金額");
				FormatChecker(worksheetMachineOperation.Cell("A21"), "上水");
				FormatChecker(worksheetMachineOperation.Cell("B21"), "タイトル");
				FormatChecker(worksheetMachineOperation.Cell("C21"), "単価");
				FormatChecker(worksheetMachineOperation.Cell("C22"), "諸雑費(まるめ)");
				FormatChecker(worksheetMachineOperation.Cell("C23"), "諸雑費(率＋まるめ)");
				FormatChecker(worksheetMachineOperation.Cell("B24"), "明細");
				FormatChecker(worksheetMachineOperation.Cell("C24"), "数量");
				FormatChecker(worksheetMachineOperation.Cell("D24"), "損料");
				FormatChecker(worksheetMachineOperation.Cell("D25"), "損耗費");
				FormatChecker(worksheetMachineOperation.Cell("D26"), "労務費");
				FormatChecker(worksheetMachineOperation.Cell("D27"), "それ以外");
				FormatChecker(worksheetMachineOperation.Cell("C28"), "単価");
				FormatChecker(worksheetMachineOperation.Cell("C29"), "金額");
			}

			// 5シート目 施工パッケージ
			{
				IXLWorksheet worksheetConstructionPackage = workbook.Worksheet(5);
				SheetNameChecker(worksheetConstructionPackage, "施工パッケージ");
				// No category header row exists on this sheet. Groups start at B, E and H because
				// only column A holds a category.
				FormatChecker(worksheetConstructionPackage.Cell("B1"), "円止め");
				FormatChecker(worksheetConstructionPackage.Cell("E1"), "有効数字");
				FormatChecker(worksheetConstructionPackage.Cell("H1"), "丸め");
				FormatChecker(worksheetConstructionPackage.Cell("B2"), "有無");
				FormatChecker(worksheetConstructionPackage.Cell("C2"), "桁数");
				FormatChecker(worksheetConstructionPackage.Cell("D2"), "方法");
				FormatChecker(worksheetConstructionPackage.Cell("E2"), "有無");
				FormatChecker(worksheetConstructionPackage.Cell("F2"), "桁数");
				FormatChecker(worksheetConstructionPackage.Cell("G2"), "方法");
				FormatChecker(worksheetConstructionPackage.Cell("H2"), "桁数");
				FormatChecker(worksheetConstructionPackage.Cell("I2"), "方法");
				// The reader stores the text in A3 to A49 unchanged as category04 and runs no
				// converter on it. These labels are therefore exactly the keys that end up in the
				// entries.
				FormatChecker(worksheetConstructionPackage.Cell("A3"), "P'");
				FormatChecker(worksheetConstructionPackage.Cell("A4"), "KR");
				FormatChecker(worksheetConstructionPackage.Cell("A5"), "K1");
				FormatChecker(worksheetConstructionPackage.Cell("A6"), "K1r");
				FormatChecker(worksheetConstructionPackage.Cell("A7"), "K1t");
				FormatChecker(worksheetConstructionPackage.Cell("A8"), "K2");
				FormatChecker(worksheetConstructionPackage.Cell("A9"), "K2r");
				FormatChecker(worksheetConstructionPackage.Cell("A10"), "K2t");
				FormatChecker(worksheetConstructionPackage.Cell("A11"), "K3");
				FormatChecker(worksheetConstructionPackage.Cell("A12"), "K3r");
				FormatChecker(worksheetConstructionPackage.Cell("A13"), "K3t");
				FormatChecker(worksheetConstructionPackage.Cell("A14"), "KX");
				FormatChecker(worksheetConstructionPackage.Cell("A15"), "K");
				FormatChecker(worksheetConstructionPackage.Cell("A16"), "RR");
				FormatChecker(worksheetConstructionPackage.Cell("A17"), "R1");
				FormatChecker(worksheetConstructionPackage.Cell("A18"), "R1r");
				FormatChecker(worksheetConstructionPackage.Cell("A19"), "R1t");
				FormatChecker(worksheetConstructionPackage.Cell("A20"), "R2");
				FormatChecker(worksheetConstructionPackage.Cell("A21"), "R2r");
				FormatChecker(worksheetConstructionPackage.Cell("A22"), "R2t");
				FormatChecker(worksheetConstructionPackage.Cell("A23"), "R3");
				FormatChecker(worksheetConstructionPackage.Cell("A24"), "R3r");
				FormatChecker(worksheetConstructionPackage.Cell("A25"), "R3t");
				FormatChecker(worksheetConstructionPackage.Cell("A26"), "R4");
				FormatChecker(worksheetConstructionPackage.Cell("A27"), "R4r");
				FormatChecker(worksheetConstructionPackage.Cell("A28"), "R4t");
				FormatChecker(worksheetConstructionPackage.Cell("A29"), "RX");
				FormatChecker(worksheetConstructionPackage.Cell("A30"), "R");
				FormatChecker(worksheetConstructionPackage.Cell("A31"), "ZR");
				FormatChecker(worksheetConstructionPackage.Cell("A32"), "Z1");
				FormatChecker(worksheetConstructionPackage.Cell("A33"), "Z1r");
				FormatChecker(worksheetConstructionPackage.Cell("A34"), "Z1t");
				FormatChecker(worksheetConstructionPackage.Cell("A35"), "Z2");
				FormatChecker(worksheetConstructionPackage.Cell("A36"), "Z2r");
				FormatChecker(worksheetConstructionPackage.Cell("A37"), "Z2t");
				FormatChecker(worksheetConstructionPackage.Cell("A38"), "Z3");
				FormatChecker(worksheetConstructionPackage.Cell("A39"), "Z3r");
				FormatChecker(worksheetConstructionPackage.Cell("A40"), "Z3t");
				FormatChecker(worksheetConstructionPackage.Cell("A41"), "Z4");
				FormatChecker(worksheetConstructionPackage.Cell("A42"), "Z4r");
				FormatChecker(worksheetConstructionPackage.Cell("A43"), "Z4t");
				FormatChecker(worksheetConstructionPackage.Cell("A44"), "ZX");
				FormatChecker(worksheetConstructionPackage.Cell("A45"), "Z");
				FormatChecker(worksheetConstructionPackage.Cell("A46"), "SR");
				FormatChecker(worksheetConstructionPackage.Cell("A47"), "Sr");
				FormatChecker(worksheetConstructionPackage.Cell("A48"), "St");
				FormatChecker(worksheetConstructionPackage.Cell("A49"), "X");
			}

			// 6シート目 市場単価
			{
				IXLWorksheet worksheetMarketUnitPrice = workbook.Worksheet(6);
				SheetNameChecker(worksheetMarketUnitPrice, "市場単価");
				// Same group columns as 施工パッケージ. The reader maps the labels in A3 and A4 to
				// category07 codes "2" and "6".
				FormatChecker(worksheetMarketUnitPrice.Cell("B1"), "円止め");
				FormatChecker(worksheetMarketUnitPrice.Cell("E1"), "有効数字");
				FormatChecker(worksheetMarketUnitPrice.Cell("H1"), "丸め");
				FormatChecker(worksheetMarketUnitPrice.Cell("B2"), "有無");
				FormatChecker(worksheetMarketUnitPrice.Cell("C2"), "桁数");
				FormatChecker(worksheetMarketUnitPrice.Cell("D2"), "方法");
				FormatChecker(worksheetMarketUnitPrice.Cell("E2"), "有無");
				FormatChecker(worksheetMarketUnitPrice.Cell("F2"), "桁数");
				FormatChecker(worksheetMarketUnitPrice.Cell("G2"), "方法");
				FormatChecker(worksheetMarketUnitPrice.Cell("H2"), "桁数");
				FormatChecker(worksheetMarketUnitPrice.Cell("I2"), "方法");
				FormatChecker(worksheetMarketUnitPrice.Cell("A3"), "単価");
				FormatChecker(worksheetMarketUnitPrice.Cell("A4"), "補正係数");
			}

			// 7シート目 単価補正
			{
				IXLWorksheet worksheetUnitPriceCorrection = workbook.Worksheet(7);
				SheetNameChecker(worksheetUnitPriceCorrection, "単価補正");
				// Only one data row follows. The reader takes its values from B3 to I3 and never
				// reads the A3 label itself.
				FormatChecker(worksheetUnitPriceCorrection.Cell("B1"), "円止め");
				FormatChecker(worksheetUnitPriceCorrection.Cell("E1"), "有効数字");
				FormatChecker(worksheetUnitPriceCorrection.Cell("H1"), "丸め");
				FormatChecker(worksheetUnitPriceCorrection.Cell("B2"), "有無");
				FormatChecker(worksheetUnitPriceCorrection.Cell("C2"), "桁数");
				FormatChecker(worksheetUnitPriceCorrection.Cell("D2"), "方法");
				FormatChecker(worksheetUnitPriceCorrection.Cell("E2"), "有無");
				FormatChecker(worksheetUnitPriceCorrection.Cell("F2"), "桁数");
				FormatChecker(worksheetUnitPriceCorrection.Cell("G2"), "方法");
				FormatChecker(worksheetUnitPriceCorrection.Cell("H2"), "桁数");
				FormatChecker(worksheetUnitPriceCorrection.Cell("I2"), "方法");
				FormatChecker(worksheetUnitPriceCorrection.Cell("A3"), "単価");
			}

			// 8シート目 その他
			{
				IXLWorksheet worksheetOther = workbook.Worksheet(8);
				SheetNameChecker(worksheetOther, "その他");
				// Each label in column A has its yes/no style answer in column B, which
				// ReadOtherSheet reads.
				FormatChecker(worksheetOther.Cell("A1"), "1円未満の場合、1円で計上する");
				FormatChecker(worksheetOther.Cell("A2"), "諸雑費が決まった率の場合、率のみで計算する");
				FormatChecker(worksheetOther.Cell("A3"), "同一明細に複数のまるめ系諸雑費を可とし、当該諸雑費行よりも上の行を合計金額の対象とする");
				FormatChecker(worksheetOther.Cell("A4"), "金額がマイナスの場合");
			}


			// 9シート目 バージョン
			{
				IXLWorksheet worksheetVersion = workbook.Worksheet(9);
				// This sheet and the Master sheet are checked for name, and バージョン also for labels,
				// but no reader in this class takes values from either.
				SheetNameChecker(worksheetVersion, "バージョン");
				FormatChecker(worksheetVersion.Cell("A1"), "名称");
				FormatChecker(worksheetVersion.Cell("A2"), "バージョン");
			}

			// 10シート目 Master
			{
				IXLWorksheet worksheetMaster = workbook.Worksheet(10);
				SheetNameChecker(worksheetMaster, "Master");
			}

			// エラーチェック
			if (FormatErrors.Any())
			{
				// No check above returns early, so every listed sheet and cell has been checked
				// before this single decision is made.
				return false;
			}

			return true;
		}

		/// <summary>
		/// 基本情報シートの読込み
		/// </summary>
		/// <param name="workbook"></param>
		/// <returns></returns>
		private BasicInformationEntity ReadBasicInformationSheet(XLWorkbook workbook)
		{
			{
				// Cell(row, column) is 1-based, so Cell(1, 2) is B1. The detailed-setting flag is
				// true only when B3 is exactly "有"; a blank cell or any other text gives false.
				IXLWorksheet worksheet = workbook.Worksheet("基本情報");
				return new BasicInformationEntity(
					new RoundSettingCodeElement(worksheet.Cell(1, 2).Value.ToString()),
					new RoundSettingNameElement(worksheet.Cell(2, 2).Value.ToString()),
					new IsAdvancedSettingElement(worksheet.Cell(3, 2).Value.ToString() == "有" ? true : false),
					new RemarksElement(worksheet.Cell(4, 2).Value.ToString())
				);
			}
		}

		/// <summary>
		/// 内訳シートから読込む
		/// </summary>
		private ClassificationEntity ReadClassificationSheet(XLWorkbook workbook)
		{
			{
				IXLWorksheet worksheet = workbook.Worksheet("内訳");
				// 分割レベルの読込み
				bool isDivideLevel = false;
				// Only the exact text "有" in B2 turns divide levels on.
				if (worksheet.Cell(2, 2).Value.ToString() == "有")
				{
					isDivideLevel = true;
				}
				else
				{
					isDivideLevel = false;
				}
				// B3 and B4 go through ConvertStringToInt, so a blank or non-numeric cell yields
				// level 0 rather than an exception.
				int positionDirect = ConvertStringToInt(worksheet.Cell(3, 2).Value.ToString());
				int positionTemporary = ConvertStringToInt(worksheet.Cell(4, 2).Value.ToString());

				// エントリの読込み
				List<ClassificationRoundSettingEntity> classificationRoundSettings = new List<ClassificationRoundSettingEntity>();

				// エントリの読込み
				string category00 = "1";
				// These category variables live outside the loop, so a value set on one row
				// carries to the rows below. It stays until a non-empty cell at its own level or a
				// higher level replaces or clears it. category00 is fixed at "1" for every entry
				// of this sheet.
				string category03 = "";
				string category04 = "";
				string category05 = "";
				string category06 = "";
				string category07 = "";
				// Rows 1 to 7 are headers and are skipped, so data starts at row 8 and runs to the
				// last used row. A blank row inside that range still adds an entry, with the
				// carried categories, false flags, zero lengths and disabled methods.
				for (int rowNumber = 1; rowNumber <= worksheet.LastRowUsed().RowNumber(); rowNumber++)
				{
					if (rowNumber <= 7)
					{
						continue;
					}

					int columnNumber = 1;
					// A new label in column A sets category03 and clears levels 04 to 07, so a new
					// branch never keeps labels from the previous one. For example, row 8 gives A
					// "タイトル" "1", B "分割レベル有" "1", C "直接工事費" "1", D "分割レベル以下" "1" and E "単価" "2".
					// Row 9 fills only E "諸雑費(まるめ)", so category07 becomes "4" and the others
					// stay.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category03 = ConvertCategory03ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category04 = "";
						category05 = "";
						category06 = "";
						category07 = "";
					}
					columnNumber++;
					// A new column B label clears levels 05 to 07 below it. At row 20, "分割レベル無"
					// gives "2" and resets both 直接工事費 and 分割レベル以下.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category04 = ConvertCategory04ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category05 = "";
						category06 = "";
						category07 = "";
					}
					columnNumber++;
					// A new column C label clears 06 and 07. At row 14, "共通仮設費" gives "2", and D14
					// then sets level 06 again on the same row.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category05 = ConvertCategory05ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category06 = "";
						category07 = "";
					}
					columnNumber++;
					// A new column D label clears only 07. At row 11, "分割レベルを超える" gives "2", and
					// E11 then sets 07 to "2".
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category06 = ConvertCategory06ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category07 = "";
					}
					columnNumber++;
					// Column E is the deepest level, so nothing below it is cleared.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category07 = ConvertCategory07ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
					}
					// columnNumber is now 6 (column F), where the three rounding groups start.
					columnNumber++;

					// Each columnNumber++ reads the current column and then advances. C# evaluates
					// arguments left to right, so these read F, G and H in that order, which must
					// match the row 7 headers. The method converter used here maps text exactly as
					// ConvertStringToRoundMethodType does.
					var yenStop = new YenStopEntity(
						new IsYenStopElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new YenStopMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					// Reads columns I, J and K. A blank length becomes 0 and a blank method
					// becomes Disabled.
					var significantDigits = new SignificantDigitsEntity(
						new IsSignificantDigitsElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new SignificantDigitsLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new SignificantDigitsMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					// Reads columns L and M. The round group has no on/off column, only a length
					// and a method.
					var round = new RoundEntity(
						new RoundLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);

					// One entry is added per data row, including rows that only change category07.
					// The category codes are passed from the fixed "1" down to level 07.
					classificationRoundSettings.Add(new ClassificationRoundSettingEntity(
						new CategoryElement(category00),
						new CategoryElement(category03),
						new CategoryElement(category04),
						new CategoryElement(category05),
						new CategoryElement(category06),
						new CategoryElement(category07),
						yenStop,
						significantDigits,
						round
						));
				}

				// The first DivideLevelElement comes from B3 and the second from B4, and they are
				// passed in that order.
				return new ClassificationEntity(
					new IsDivideLevelElement(isDivideLevel),
					new DivideLevelElement(positionDirect),
					new DivideLevelElement(positionTemporary),
					classificationRoundSettings
					);
			}
		}

		/// <summary>
		/// 歩掛シートから読込む
		/// </summary>
		private YardstickEntity ReadYardstickSheet(XLWorkbook workbook)
		{
			{
				IXLWorksheet worksheet = workbook.Worksheet("歩掛");
				// エントリの読込み
				List<YardstickRoundSettingEntity> yardstickRoundSettings = new List<YardstickRoundSettingEntity>();

				// エントリの読込み
				string category00 = "2";
				// As on 内訳, these variables carry across rows. category00 is fixed at "2" for this
				// sheet.
				string category02 = "";
				string category03 = "";
				string category07 = "";
				// Rows 1 and 2 hold the group headers, so data starts at row 3.
				for (int rowNumber = 1; rowNumber <= worksheet.LastRowUsed().RowNumber(); rowNumber++)
				{
					if(rowNumber <= 2)
					{
						continue;
					}

					int columnNumber = 1;
					// A new type in column A clears 03 and 07. At row 3, "デフォルト" "タイトル" "単価" gives
					// "1", "1", "2". Row 6 fills only B "明細" and C "数量", giving "1", "2", "1",
					// because 02 carries from row 3.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category02 = ConvertCategory02ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category03 = "";
						category07 = "";
					}
					columnNumber++;
					// A new column B label clears only category07.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category03 = ConvertCategory03ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category07 = "";
					}
					columnNumber++;
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category07 = ConvertCategory07ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
					}
					// columnNumber is now 4 (column D), the start of the yen stop group.
					columnNumber++;

					// Reads columns D, E and F through post-increment, in argument order.
					var yenStop = new YenStopEntity(
						new IsYenStopElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new YenStopMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					// Reads columns G, H and I.
					var significantDigits = new SignificantDigitsEntity(
						new IsSignificantDigitsElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new SignificantDigitsLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new SignificantDigitsMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					// Reads columns J and K.
					var round = new RoundEntity(
						new RoundLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);

					// Entries list the fixed code "2" followed by levels 02, 03 and 07.
					yardstickRoundSettings.Add(new YardstickRoundSettingEntity(
						new CategoryElement(category00),
						new CategoryElement(category02),
						new CategoryElement(category03),
						new CategoryElement(category07),
						yenStop,
						significantDigits,
						round
						));
				}

				return new YardstickEntity(yardstickRoundSettings);
			}
		}

		/// <summary>
		/// 機械運転単価表から読込む
		/// </summary>
		private MachineOperationEntity ReadMachineOperationSheet(XLWorkbook workbook)
		{
			{
				IXLWorksheet worksheet = workbook.Worksheet("機械運転単価表");
				// エントリの読込み
				List<MachineOperationRoundSettingEntity> machineOperationRoundSettings = new List<MachineOperationRoundSettingEntity>();

				// エントリの読込み
				string category00 = "3";
				// category00 is fixed at "3" for this sheet, and category08 is the extra level
				// read from column D.
				string category02 = "";
				string category03 = "";
				string category07 = "";
				string category08 = "";
				for (int rowNumber = 1; rowNumber <= worksheet.LastRowUsed().RowNumber(); rowNumber++)
				{
					if (rowNumber <= 2)
					{
						continue;
					}

					int columnNumber = 1;
					// A new type clears all three deeper levels, including category08.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category02 = ConvertCategory02ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category03 = "";
						category07 = "";
						category08 = "";
					}
					columnNumber++;
					// A new column B label clears 07 and 08.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category03 = ConvertCategory03ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category07 = "";
						category08 = "";
					}
					columnNumber++;
					// A new column C label clears 08. Rows 6 to 9 share category07 "1" with
					// category08 "1" to "4". Row 10 sets category07 to "2" and leaves category08
					// empty instead of carrying "4".
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category07 = ConvertCategory07ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
						category08 = "";
					}
					columnNumber++;
					// Column D is the deepest level, so nothing is cleared after it.
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						category08 = ConvertCategory08ToNumberString(worksheet.Cell(rowNumber, columnNumber).Value.ToString());
					}
					// columnNumber is now 5 (column E), matching the group headers at E1, H1 and
					// K1.
					columnNumber++;

					// Reads columns E, F and G.
					var yenStop = new YenStopEntity(
						new IsYenStopElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new YenStopMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					var significantDigits = new SignificantDigitsEntity(
						new IsSignificantDigitsElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new SignificantDigitsLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new SignificantDigitsMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					// Reads columns K and L.
					var round = new RoundEntity(
						new RoundLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);

					// Entries list the fixed code "3" followed by levels 02, 03, 07 and 08.
					machineOperationRoundSettings.Add(new MachineOperationRoundSettingEntity(
						new CategoryElement(category00),
						new CategoryElement(category02),
						new CategoryElement(category03),
						new CategoryElement(category07),
						new CategoryElement(category08),
						yenStop,
						significantDigits,
						round
						));
				}

				return new MachineOperationEntity(machineOperationRoundSettings);
			}
		}

		/// <summary>
		/// 施工パッケージシートから読込む
		/// </summary>
		private ConstructionPackageEntity ReadConstructionPackageSheet(XLWorkbook workbook)
		{
			{
				IXLWorksheet worksheet = workbook.Worksheet("施工パッケージ");
				// エントリの読込み
				List<ConstructionPackageRoundSettingEntity> constructionPackageRoundSettings = new List<ConstructionPackageRoundSettingEntity>();

				// エントリの読込み
				string category00 = "4";
				// category00 is fixed at "4". category04 carries down from the last non-blank cell
				// in column A.
				string category04 = "";
				for (int rowNumber = 1; rowNumber <= worksheet.LastRowUsed().RowNumber(); rowNumber++)
				{
					if (rowNumber <= 2)
					{
						continue;
					}

					int columnNumber = 1;
					if (worksheet.Cell(rowNumber, columnNumber).Value.ToString() != "")
					{
						// Unlike the other sheets, the raw cell text is stored with no converter,
						// so "K1r" stays "K1r". No unknown label is turned into "0" here.
						category04 = worksheet.Cell(rowNumber, columnNumber).Value.ToString();
					}
					// columnNumber is now 2 (column B).
					columnNumber++;

					// Reads columns B, C and D. Here the method uses
					// ConvertStringToRoundMethodType, and the significant-digit method below uses
					// the other converter. The two map text identically, so the results match the
					// other sheets.
					var yenStop = new YenStopEntity(
						new IsYenStopElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new YenStopMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					// Reads columns E, F and G.
					var significantDigits = new SignificantDigitsEntity(
						new IsSignificantDigitsElement(worksheet.Cell(rowNumber, columnNumber++).Value.ToString() == "有" ? true : false),
						new SignificantDigitsLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new SignificantDigitsMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);
					// Reads columns H and I.
					var round = new RoundEntity(
						new RoundLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, columnNumber++).Value.ToString())),
						new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, columnNumber++).Value.ToString()))
						);

					// Entries carry only the fixed code "4" and the raw column A label as
					// categories.
					constructionPackageRoundSettings.Add(new ConstructionPackageRoundSettingEntity(
						new CategoryElement(category00),
						new CategoryElement(category04),
						yenStop,
						significantDigits,
						round
						));
				}

				return new ConstructionPackageEntity(constructionPackageRoundSettings);
			}
		}

		/// <summary>
		/// 市場単価シートから読込む
		/// </summary>
		private MarketUnitPriceEntity ReadMarketUnitPriceSheet(XLWorkbook workbook)
		{
			{
				IXLWorksheet worksheet = workbook.Worksheet("市場単価");
				// エントリの読込み
				List<MarketUnitPriceRoundSettingEntity> marketUnitPriceRoundSettings = new List<MarketUnitPriceRoundSettingEntity>();

				// エントリの読込み
				string category00 = "5";
				// category00 is fixed at "5". category07 carries down from the last non-blank
				// label in column A.
				string category07 = "";
				for (int rowNumber = 1; rowNumber <= worksheet.LastRowUsed().RowNumber(); rowNumber++)
				{
					if (rowNumber <= 2)
					{
						continue;
					}

					// Starts at 0 and uses pre-increment, so the first ++columnNumber reads column
					// 1 (A) and the later ones read B through I. These are the same columns the
					// post-increment style reaches on the other sheets.
					int columnNumber = 0;
					string category = worksheet.Cell(rowNumber, ++columnNumber).Value.ToString();
					// A blank cell keeps the previous label. "単価" maps to "2" and "補正係数" to "6".
					if (!string.IsNullOrEmpty(category))
					{
						category07 = ConvertCategory07ToNumberString(category);
					}
					// Reads columns B, C and D.
					var yenStop = new YenStopEntity(
						new IsYenStopElement(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString() == "有"),
						new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString())),
						new YenStopMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString()))
						);
					// Reads columns E, F and G.
					var significantDigits = new SignificantDigitsEntity(
						new IsSignificantDigitsElement(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString() == "有"),
						new SignificantDigitsLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString())),
						new SignificantDigitsMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString()))
						);
					// Reads columns H and I.
					var round = new RoundEntity(
						new RoundLengthElement(ConvertStringToInt(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString())),
						new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(rowNumber, ++columnNumber).Value.ToString()))
						);

					// Entries carry the fixed code "5" and the carried category07.
					marketUnitPriceRoundSettings.Add(new MarketUnitPriceRoundSettingEntity(
						new CategoryElement(category00),
						new CategoryElement(category07),
						yenStop,
						significantDigits,
						round
						));
				}

				// ToArray creates a new array from the list for the entity.
				return new MarketUnitPriceEntity(marketUnitPriceRoundSettings.ToArray());
			}
		}

		/// <summary>
		/// 単価補正シートから読込む
		/// </summary>
		private UnitPriceCorrectionRoundSettingEntity ReadUnitPriceCorrectionSheet(XLWorkbook workbook)
		{
			{
				IXLWorksheet worksheet = workbook.Worksheet("単価補正");
				// No loop runs here: every value comes from fixed cells in row 3, B3 through I3,
				// and category00 is fixed at "6". The label in A3 is not read, so no category07 is
				// stored.
				string category00 = "6";
				// Reads B3 for the flag, C3 for the length and D3 for the method.
				var yenStop = new YenStopEntity(
					new IsYenStopElement(worksheet.Cell(3, 2).Value.ToString() == "有"),
					new YenStopLengthElement(ConvertStringToYenStopLengthType(worksheet.Cell(3, 3).Value.ToString())),
					new YenStopMethodElement(ConvertStringToSignificantDigitsMethodType(worksheet.Cell(3, 4).Value.ToString()))
					);
				// Reads E3, F3 and G3.
				var significantDigits = new SignificantDigitsEntity(
					new IsSignificantDigitsElement(worksheet.Cell(3, 5).Value.ToString() == "有"),
					new SignificantDigitsLengthElement(ConvertStringToInt(worksheet.Cell(3, 6).Value.ToString())),
					new SignificantDigitsMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(3, 7).Value.ToString()))
					);
				// Reads H3 and I3.
				var round = new RoundEntity(
					new RoundLengthElement(ConvertStringToInt(worksheet.Cell(3, 8).Value.ToString())),
					new RoundMethodElement(ConvertStringToRoundMethodType(worksheet.Cell(3, 9).Value.ToString()))
					);

				return new UnitPriceCorrectionRoundSettingEntity(
					new CategoryElement(category00),
					yenStop,
					significantDigits,
					round
					);
			}
		}

		/// <summary>
		/// その他シートから読込む
		/// </summary>
		private OtherEntity ReadOtherSheet(XLWorkbook workbook)
		{
			{
				// B1 to B3 are true only when they hold exactly "する". B4 gives Minus only for
				// "マイナス計算"; any other text, including a blank cell, gives Plus.
				IXLWorksheet worksheet = workbook.Worksheet("その他");
				return new OtherEntity(
					new IsAddUp1YenElement(worksheet.Cell(1, 2).Value.ToString() == "する"),
					new IsRateOnlyCalculationElement(worksheet.Cell(2, 2).Value.ToString() == "する"),
					new IsEnableMultiSundryExpenseRoundElement(worksheet.Cell(3, 2).Value.ToString() == "する"),
					new MinusRoundDirectionElement(worksheet.Cell(4, 2).Value.ToString() == "マイナス計算" ? RoundDirectionType.Minus : RoundDirectionType.Plus)
					);
			}
		}

		/// <summary>
		/// Maps the type labels in column A of the 歩掛 and 機械運転単価表 sheets to "1" to "3". Callers
		/// pass only non-empty text, so "0" means an unrecognised label rather than a blank cell.
		/// </summary>
		private string ConvertCategory02ToNumberString(string value)
		{
			string category00 = "";
			switch (value)
			{
				// 1:デフォルト
				case "デフォルト":
					category00 = "1";
					break;
				// 2:農水
				case "農水":
					category00 = "2";
					break;
				// 3:上水
				case "上水":
					category00 = "3";
					break;
				default:
					category00 = "0";
					break;
			}

			return category00;
		}

		/// <summary>
		/// Maps "タイトル" to "1" and "明細" to "2", and any other text to "0". Three readers share this
		/// converter.
		/// </summary>
		private string ConvertCategory03ToNumberString(string value)
		{
			string category03 = "";
			switch (value)
			{
				// 1:タイトル
				case "タイトル":
					category03 = "1";
					break;
				// 2:明細
				case "明細":
					category03 = "2";
					break;
				default:
					category03 = "0";
					break;
			}

			return category03;
		}

		/// <summary>
		/// Used only by the 内訳 reader for column B. Anything other than the two labels gives "0".
		/// </summary>
		private string ConvertCategory04ToNumberString(string value)
		{
			string category04 = "";
			switch (value)
			{
				// 1:分割レベル有
				case "分割レベル有":
					category04 = "1";
					break;
				// 2:分割レベル無
				case "分割レベル無":
					category04 = "2";
					break;
				default:
					category04 = "0";
					break;
			}

			return category04;
		}

		/// <summary>
		/// Used only by the 内訳 reader for column C.
		/// </summary>
		private string ConvertCategory05ToNumberString(string value)
		{
			string category05 = "";
			switch (value)
			{
				// 1:直接工事費
				case "直接工事費":
					category05 = "1";
					break;
				// 2:共通仮設費
				case "共通仮設費":
					category05 = "2";
					break;
				default:
					category05 = "0";
					break;
			}

			return category05;
		}

		/// <summary>
		/// Used only by the 内訳 reader for column D.
		/// </summary>
		private string ConvertCategory06ToNumberString(string value)
		{
			string category06 = "";
			switch (value)
			{
				// 1:分割レベル以下
				case "分割レベル以下":
					category06 = "1";
					break;
				// 2:分割レベルを超える
				case "分割レベルを超える":
					category06 = "2";
					break;
				default:
					category06 = "0";
					break;
			}

			return category06;
		}

		/// <summary>
		/// Shared by the 内訳, 歩掛, 機械運転単価表 and 市場単価 readers for their item-kind column. Codes "1" to
		/// "6" follow the case order, and any other text gives "0".
		/// </summary>
		private string ConvertCategory07ToNumberString(string value)
		{
			string category07 = "";
			switch (value)
			{
				// 1:数量
				case "数量":
					category07 = "1";
					break;
				// 2:単価
				case "単価":
					category07 = "2";
					break;
				// 3:金額
				case "金額":
					category07 = "3";
					break;
				// 4:諸雑費(まるめ)
				case "諸雑費(まるめ)":
					category07 = "4";
					break;
				// 5:諸雑費(率＋まるめ)
				case "諸雑費(率＋まるめ)":
					category07 = "5";
					break;
				// 6:補正係数
				case "補正係数":
					category07 = "6";
					break;
				default:
					category07 = "0";
					break;
			}

			return category07;
		}

		/// <summary>
		/// Used only by the 機械運転単価表 reader for column D.
		/// </summary>
		private string ConvertCategory08ToNumberString(string value)
		{
			string category08 = "";
			switch (value)
			{
				// 1:損料
				case "損料":
					category08 = "1";
					break;
				// 2:損耗費
				case "損耗費":
					category08 = "2";
					break;
				// 3:労務費
				case "労務費":
					category08 = "3";
					break;
				// 4:それ以外
				case "それ以外":
					category08 = "4";
					break;
				default:
					category08 = "0";
					break;
			}

			return category08;
		}

		/// <summary>
		/// Used for divide levels and for significant-digit and round lengths. Parse failures never
		/// throw; they yield 0, so 0 can mean either a real zero or unreadable text.
		/// </summary>
		private int ConvertStringToInt(string value)
		{
			// An empty cell returns 0 directly without attempting a parse.
			if (value == "")
			{
				return 0;
			}

			int result;
			// int.TryParse with default settings accepts a sign and surrounding spaces, so "-2"
			// gives -2 and " 3 " gives 3. Text such as "3.5" or "abc", or a value too large for
			// int such as "99999999999", fails and falls through to 0.
			if (int.TryParse(value, out result))
			{
				return result;
			}

			return 0;
		}

		/// <summary>
		/// Maps the five method labels to enum values by exact text match. A blank cell or unknown
		/// text gives Disabled, so a missing method switches that rounding step off instead of
		/// failing.
		/// </summary>
		private RoundMethodType ConvertStringToRoundMethodType(string value)
		{
			RoundMethodType roundMethodType;
			switch (value)
			{
				// 1：四捨五入
				case "四捨五入":
					roundMethodType = RoundMethodType.HalfUp;
					break;
				// 2：五捨六入
				case "五捨六入":
					roundMethodType = RoundMethodType.HalfDown;
					break;
				// 3：切り捨て
				case "切り捨て":
					roundMethodType = RoundMethodType.Down;
					break;
				// 4：切り上げ
				case "切り上げ":
					roundMethodType = RoundMethodType.Up;
					break;
				// 5：銀行丸め
				case "銀行丸め":
					roundMethodType = RoundMethodType.Bankers;
					break;
				default:
					roundMethodType = RoundMethodType.Disabled;
					break;
			}

			return roundMethodType;
		}

		/// <summary>
		/// Maps "1円止め" through "10000円止め" to Length1 through Length10000. Any other text, including
		/// a blank cell, gives Disabled.
		/// </summary>
		private YenStopLengthType ConvertStringToYenStopLengthType(string value)
		{
			YenStopLengthType yenStopLengthType;
			switch (value)
			{
				// 1：1円止め
				case "1円止め":
					yenStopLengthType = YenStopLengthType.Length1;
					break;
				// 2：10円止め
				case "10円止め":
					yenStopLengthType = YenStopLengthType.Length10;
					break;
				// 3：100円止め
				case "100円止め":
					yenStopLengthType = YenStopLengthType.Length100;
					break;
				// 4：1000円止め
				case "1000円止め":
					yenStopLengthType = YenStopLengthType.Length1000;
					break;
				// 5：10000円止め
				case "10000円止め":
					yenStopLengthType = YenStopLengthType.Length10000;
					break;
				default:
					yenStopLengthType = YenStopLengthType.Disabled;
					break;
			}

			return yenStopLengthType;
		}

		/// <summary>
		/// Uses the same five labels and the same result values as ConvertStringToRoundMethodType.
		/// Most readers call it for the yen stop method, and the 施工パッケージ reader calls it for the
		/// significant-digit method.
		/// </summary>
		private RoundMethodType ConvertStringToSignificantDigitsMethodType(string value)
		{
			RoundMethodType roundMethodType;
			switch (value)
			{
				// 1：四捨五入
				case "四捨五入":
					roundMethodType = RoundMethodType.HalfUp;
					break;
				// 2：五捨六入
				case "五捨六入":
					roundMethodType = RoundMethodType.HalfDown;
					break;
				// 3：切り捨て
				case "切り捨て":
					roundMethodType = RoundMethodType.Down;
					break;
				// 4：切り上げ
				case "切り上げ":
					roundMethodType = RoundMethodType.Up;
					break;
				// 5：銀行丸め
				case "銀行丸め":
					roundMethodType = RoundMethodType.Bankers;
					break;
				default:
					roundMethodType = RoundMethodType.Disabled;
					break;
			}

			return roundMethodType;
		}

		#endregion
	}
}
