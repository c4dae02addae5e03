/*
 * Represents one row of the recent-file list: the file path, its file name, the update date and
 * two cost amounts, all stored as given.
 */
using System;
using System.IO;
using Prism.Mvvm;
using Reactive.Bindings;
using NLog;
using Privizo;
using Privizo.ViewModel.Common;

namespace Privizo.Pages.Start.ViewModel
{
	public sealed class RecentFileListViewItemViewModel : BindableBase
	{
		public string FilePath { get; }
		public string FileName { get; }
		public DateTime UpdateDate { get; }
		public decimal ConstructionPrice { get; }
		public decimal DirectConstructionCost { get; }

		public RecentFileListViewItemViewModel(string filePath, DateTime updateDate, decimal constructionPrice, decimal directConstructionCost)
		{
			// A null path throws ArgumentNullException; FileName keeps only the last path segment,
			// e.g. C:\jobs\site.dat gives site.dat.
			FilePath = filePath ?? throw new System.ArgumentNullException();
			FileName = System.IO.Path.GetFileName(FilePath);
			UpdateDate = updateDate;
			ConstructionPrice = constructionPrice;
			DirectConstructionCost = directConstructionCost;
		}
	}
}
