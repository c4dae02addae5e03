/*
 * Gives each item-name cell an indent level by comparing the left edge of its first non-blank run
 * with the rows before it. The constructor takes a tolerance from the width of the first run in
 * all cells. It then walks the cells in order and stores each one with its level and start
 * position. GetLevel looks cells up in that stored list. Cells must come in reading order, since
 * each level depends on the rows before it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;

namespace XMLParserLibrary.Parsers.Common
{
    public class LevelInformation
    {
        public LevelInformation(IEnumerable<XElement> allTreeDocumentNameFirstCells, double bufferBytes)
        {
            var firstRun = allTreeDocumentNameFirstCells.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.Value));

            if (firstRun == null)
            {
                // With no text in any cell, CalculatedList stays null, so GetLevel on a cell with
                // text needs IsSuccess to be true.
                this.IsSuccess = false;
                return;
            }
            // The tolerance is the first run's width (r minus l) times bufferBytes: for l=100,
            // r=110 and bufferBytes 0.5 it is 5. Shifts smaller than this count as the same
            // indent.
            var byteSize = ((double.Parse(firstRun.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) - double.Parse(firstRun.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value))) * bufferBytes;

            var calculationTargetCells = allTreeDocumentNameFirstCells.Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value));
            this.CalculatedList = new List<(XElement X, int Level, double RunLStart)>();

            var isFirstLoop = true;
            foreach (var firstCell in calculationTargetCells)
            {
                if (isFirstLoop)
                {
                    this.CalculatedList.Add((firstCell, 0, this.GetRunStartLPosition(firstCell)));
                    isFirstLoop = false;
                    continue;
                }

                // 一行ずつ計算する。
                if (!string.IsNullOrEmpty(firstCell.Value) && !string.IsNullOrWhiteSpace(firstCell.Value))
                {
                    var lastPositionRunInformation = this.CalculatedList.Last();

                    // With tolerance 5 and starts 100, 110 and 120, the levels are 0, 1 and 2. Any
                    // move right of at least the tolerance adds exactly one level to the previous
                    // row, however far it moves.
                    if (this.GetRunStartLPosition(firstCell) >= lastPositionRunInformation.RunLStart + byteSize)
                    {
                        // 前行よりも深い Level

                        this.CalculatedList.Add((firstCell, this.CalculatedList.Last().Level + 1, this.GetRunStartLPosition(firstCell)));
                    }
                    else if (this.GetRunStartLPosition(firstCell) <= lastPositionRunInformation.RunLStart - byteSize)
                    {
                        // 前行よりも浅い位置の Level
                        var info =
                            this.CalculatedList.LastOrDefault(
                                x => x.RunLStart < this.GetRunStartLPosition(firstCell) - byteSize);

                        // 該当する親行がない場合は Level を 0 にする
                        if (info.X == null && info.Level == 0 && info.RunLStart == 0)
                        {
                            // A default tuple means no earlier row starts left of this start minus
                            // the tolerance: after rows at 100, 110 and 120, a row at 100 finds
                            // nothing before 95 and gets level 0.
                            this.CalculatedList.Add((firstCell, 0, this.GetRunStartLPosition(firstCell)));
                        }
                        else
                        {
                            // In the same example, a row at 111 finds the row at 100 and gets 0 +
                            // 1 = 1.
                            this.CalculatedList.Add((firstCell, info.Level + 1, this.GetRunStartLPosition(firstCell)));
                        }
                    }
                    else
                    {
                        // 水平計算
                        this.CalculatedList.Add((firstCell, this.CalculatedList.Last().Level, this.GetRunStartLPosition(firstCell)));
                    }
                }
                else
                {
                    this.CalculatedList.Add((firstCell, 0, this.GetRunStartLPosition(firstCell)));
                }
            }
        }

        public bool IsSuccess { get; private set; } = true;
        private List<(XElement X, int Level, double RunLStart)> CalculatedList { get; }

        public int GetLevel(XElement targetCell)
        {
            if (string.IsNullOrEmpty(targetCell.Value) || string.IsNullOrWhiteSpace(targetCell.Value))
            {
                return 0;
            }

            // Other cells are matched by XElement reference equality, so the cell must be one
            // passed to the constructor, or First throws.
            return this.CalculatedList.First(x => x.X.Equals(targetCell)).Level;
        }

        /// <summary>
        /// 単価名称セルの left属性 位置を返します
        /// LineSort で並び替えた最初の空白でない run の l 属性位置を返し、run がない場合は 0 を返します。
        /// </summary>
        private double GetRunStartLPosition(XElement treeDocumentNameFirstCell)
        {
            var firstCell =
                AHPDFXMLReaderCore.LineSort(treeDocumentNameFirstCell.Descendants(
                    AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))).Where(x => !string.IsNullOrWhiteSpace(x.Value))
                    .FirstOrDefault();
            return firstCell != null ? double.Parse(firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) : 0;
        }


    }
}
