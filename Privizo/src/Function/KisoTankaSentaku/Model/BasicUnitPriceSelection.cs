/*
 * Tracks the path of categories chosen while browsing the catalogue hierarchy, with one entry per
 * level and a cursor on the current level. SetLevel0 starts a fresh path for a price category. Set
 * appends a deeper level, dropping any entries below it first. SetCurrentLevel moves the cursor
 * without discarding entries, so GetCurrentLevelSelection can step back and forth along the kept
 * path. The constructor and Clear produce the same empty state.
 */
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	/// <summary>
	/// 基礎単価選択情報クラス
	/// </summary>
	public class BasicUnitPriceSelection
	{
		/// <summary>
		/// 基礎単価区分コード
		/// </summary>
		public string BasicUnitPriceCategoryCode { get; private set; }

		/// <summary>
		/// 現在の階層レベル
		/// </summary>
		public int CurrentLevel { get; private set; }

		/// <summary>
		/// 選択情報リスト
		/// </summary>
		public List<BasicUnitPriceListSelectionDBEntity> SelectionList { get; private set; }


		public BasicUnitPriceSelection()
		{
			this.BasicUnitPriceCategoryCode = string.Empty;
			// A level of -1 means that nothing is selected, and GetCurrentLevelSelection returns
			// null in this state.
			this.CurrentLevel = -1;
			this.SelectionList = new List<BasicUnitPriceListSelectionDBEntity>();
		}

		/// <summary>
		/// レベル0のセット
		/// </summary>
		/// <param name="basicUnitPriceCategoryCode">基礎単価区分コード</param>
		/// <param name="categoryName">基礎単価区分名称</param>
		public void SetLevel0(string basicUnitPriceCategoryCode, string categoryName)
		{
			this.BasicUnitPriceCategoryCode = basicUnitPriceCategoryCode;

			this.CurrentLevel = 0;
			this.SelectionList = new List<BasicUnitPriceListSelectionDBEntity>();
			// The level-0 entry always has node 0 and carries only the category name.
			this.SelectionList.Add(new BasicUnitPriceListSelectionDBEntity() { Level = 0, Node = 0L, CategoryName = categoryName });
		}

		/// <summary>
		/// 現在の階層レベルに、指定階層の選択情報を上書きする
		/// </summary>
		/// <param name="level">階層情報</param>
		/// <param name="node">ノード情報</param>
		/// <param name="categoryName">基礎単価区分名称</param>
		public void Set(int level, long node, string categoryName)
		{
			// Level 0 can be set only through SetLevel0, and a level may be at most one past the
			// last entry. For example, with entries for levels 0 and 1, Set(2, …) appends, while
			// Set(3, …) throws.
			if (level <= 0)
			{
				throw new System.ArgumentException();
			}
			if (this.SelectionList.Count() < level)
			{
				throw new System.ArgumentException();
			}

			// Choosing at a shallower level drops deeper entries. For example, with entries for
			// levels 0 to 3, Set(2, …) removes levels 2 and 3 and then adds the new level 2,
			// leaving 3 entries.
			if (this.SelectionList.Count() > level)
			{
				this.SelectionList.RemoveRange(level, this.SelectionList.Count() - level);
			}

			this.CurrentLevel = level;
			this.SelectionList.Add(new BasicUnitPriceListSelectionDBEntity() { Level = level, Node = node, CategoryName = categoryName });
		}

		/// <summary>
		/// 現在の階層レベルの階層情報を取得する。
		/// </summary>
		/// <returns>基礎単価一覧選択DB情報</returns>
		public BasicUnitPriceListSelectionDBEntity GetCurrentLevelSelection()
		{
			if(this.CurrentLevel < 0 )
			{
				return null;
			}
			// The list index equals the level, because Set keeps the entries contiguous from level
			// 0.
			return this.SelectionList[this.CurrentLevel];


		}
		/// <summary>
		/// 現在の階層レベルを変更する
		/// </summary>
		/// <param name="level">階層レベル</param>
		public void SetCurrentLevel(int level)
		{
			// A level out of range is ignored and leaves the cursor where it was. A level of -1
			// returns to the no-selection state but keeps the list.
			if (level < -1 || level >= this.SelectionList.Count())
			{
				return;
			}

			this.CurrentLevel = level;
		}

		/// <summary>
		/// 自身の情報を消去する。
		/// </summary>
		public void Clear()
		{
			this.BasicUnitPriceCategoryCode = string.Empty;
			this.CurrentLevel = -1;
			this.SelectionList = new List<BasicUnitPriceListSelectionDBEntity>();
		}
	}
}
