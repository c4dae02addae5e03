/*
 * Keeps a SQLite-backed list of recently opened construction files with their construction price,
 * direct construction cost and last update time. Save records the file currently open in the
 * application, keyed by path. GetAll returns entries newest first, and Remove deletes one by path.
 * Each call opens and disposes its own database context.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Entities.Expenses;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Files
{
    public static class RecentFile
    {
        public static void Save(ExpenseEntity expense, bool isClosing = false)
        {
            // Nothing is recorded without a current path or when that path is a .bak file.
            if (string.IsNullOrEmpty(App.RpCurrentFilePath.Value) || Path.GetExtension(App.RpCurrentFilePath.Value) == ".bak")
            {
                return;
            }
            using (var db = new RecentFileDBContext())
            {
                // SingleOrDefault throws if two rows share the path.
                var recentFile = db.RecentFiles.SingleOrDefault(x => x.FilePath == App.RpCurrentFilePath.Value);
                if (recentFile == null)
                {
                    recentFile = new RecentFileDBEntity();
                    recentFile.FilePath = App.RpCurrentFilePath.Value;
                    db.RecentFiles.Add(recentFile);
                }
                // When closing with unsaved changes nothing is written, not even a newly created
                // entry, because SaveChanges is skipped.
                if (!(App.RpIsChanged.Value && isClosing))
                {
                    recentFile.ConstructionPrice = expense.GetConstructionPrice().ToString();
                    recentFile.DirectConstructionCost = expense.GetDirectConstructionCost().ToString();
                    recentFile.UpdateDate = DateTime.Now;
                    db.SaveChanges();
                }
            }
        }
        public static IList<RecentFileDBEntity> GetAll()
        {
            using (var db = new RecentFileDBContext())
            {
                // Materialized before the context is disposed.
                return db.RecentFiles.OrderByDescending(x => x.UpdateDate).ToList();
            }
        }
        public static void Remove(string filePath)
        {
            using (var db = new RecentFileDBContext())
            {
                var recentFile = db.RecentFiles.FirstOrDefault(x => x.FilePath == filePath);
                if (recentFile == null)
                {
                    return;
                }
                db.RecentFiles.Remove(recentFile);
                db.SaveChanges();
            }
        }
    }
}
