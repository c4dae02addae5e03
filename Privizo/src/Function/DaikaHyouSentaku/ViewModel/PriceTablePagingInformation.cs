/*
 * Carries an immutable snapshot of the price table list's paging state: whether loading is in
 * progress, the total count, the current page index, the first and last shown positions, and
 * whether earlier or later pages exist. The full constructor stores the caller's values as given,
 * while the short one describes a state with nothing to page.
 */
namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
	/// <summary>
	/// 一覧表示件数の情報を保持するクラス
	/// </summary>
	public class PriceTablePagingInformation
	{
		/// <summary>
		/// 代価表コレクションのデータのアップデート中かどうかを取得
		/// </summary>
		public bool IsLoading { get; }

		/// <summary>
		/// 代価表コレクションのデータチェック数を取得
		/// </summary>
		public int PriceTableCount { get; }

		/// <summary>
		/// データチェック数の現在のページ数を取得
		/// </summary>
		public int CurrentPageIndex { get; }

		/// <summary>
		/// データチェックの開始数を取得
		/// </summary>
		public int CountFrom { get; }

		/// <summary>
		/// データチェックの終了数を取得
		/// </summary>
		public int CountTo { get; }

		/// <summary>
		/// ひとつ前のページが存在するかを取得
		/// </summary>
		public bool HasPreviousPage { get; }

		/// <summary>
		/// ひとつ先のページが存在するを取得
		/// </summary>
		public bool HasNextPage { get; }

		/// <summary>
		/// 一覧表示件数の情報オブジェクトを初期化します
		/// </summary>
		/// <param name="isLoading">代価表コレクションのデータのアップデート中かどうか</param>
		/// <param name="priceTableCount">代価表コレクションのデータチェック数</param>
		/// <param name="currentPageIndex">データチェック数の現在のページ数</param>
		/// <param name="countFrom">データチェックの開始数</param>
		/// <param name="countTo">データチェックの終了数</param>
		/// <param name="hasPreviousPage">ひとつ前のページが存在するか</param>
		/// <param name="hasNextPage">ひとつ先のページが存在するか</param>
		public PriceTablePagingInformation(
			bool isLoading,
			int priceTableCount,
			int currentPageIndex,
			int countFrom,
			int countTo,
			bool hasPreviousPage,
			bool hasNextPage)
		{
			// No relation between the values is checked, so CountFrom above CountTo, or a page
			// flag that disagrees with the counts, is kept as given.
			IsLoading = isLoading;
			PriceTableCount = priceTableCount;
			CurrentPageIndex = currentPageIndex;
			CountFrom = countFrom;
			CountTo = countTo;
			HasPreviousPage = hasPreviousPage;
			HasNextPage = hasNextPage;
		}

		/// <summary>
		/// 一覧表示件数の情報オブジェクトを初期化します
		/// </summary>
		/// <param name="isLoading">代価表コレクションのデータのアップデート中かどうか</param>
		public PriceTablePagingInformation(bool isLoading)
		{
			// Used when no counts are known: every number is zero and both page flags are false,
			// so neither a previous nor a next page is reported.
			IsLoading = isLoading;
			PriceTableCount = 0;
			CurrentPageIndex = 0;
			CountFrom = 0;
			CountTo = 0;
			HasPreviousPage = false;
			HasNextPage = false;
		}
	}
}
