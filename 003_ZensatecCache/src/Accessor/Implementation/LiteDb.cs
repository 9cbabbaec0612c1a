/*
 * Wraps one LiteDatabase file shared by the whole process through the Default singleton. The
 * accessors pass lambdas to Run or RunAsync, which all receive that same connection, and the
 * migration helpers record one-time data loads by name. After Close, Run and RunAsync skip the
 * action and return default.
 */
using Zensatec.Cache.LiteEntity;
using LiteDB;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Zensatec.Cache.Accessor.Implementation
{
    /// <summary>
    /// LiteDb 数据库操作
    /// </summary>
    public class LiteDb
    {
        public static LiteDb Default { get; } = new LiteDb();

        private readonly LiteDatabase m_db;
        private bool m_isDisposed;
        private LiteDb()
        {
            // The path depends on the working directory when Default is first used, giving
            // Cache\zensatec.litedb under it; CreateDirectory does nothing if the folder exists.
            var dbDir = Path.Combine(Environment.CurrentDirectory, "Cache");
            Directory.CreateDirectory(dbDir);
            var dbFile = Path.Combine(dbDir, "zensatec.litedb");
            //创建连接
            m_db = new LiteDatabase(dbFile);
        }

        public void Close()
        {
            // Once the flag is set, the Run methods stop handing out the disposed connection.
            m_isDisposed = true;
            m_db?.Dispose();
        }

        public async Task<T> RunAsync<T>(Func<LiteDatabase, T> action)
        {
            if (m_isDisposed) return default;
            // The action runs on a thread-pool thread against the same LiteDatabase instance that
            // the synchronous calls use.
            return await Task.Run(() =>
            {
                return action(m_db);
            });
        }

        public T Run<T>(Func<LiteDatabase, T> action)
        {
            if (m_isDisposed) return default;
            return action(m_db);
        }

        public async Task RunAsync(Action<LiteDatabase> action)
        {
            if (m_isDisposed) return;
            await Task.Run(() =>
            {
                action(m_db);
            });
        }

        public void Run(Action<LiteDatabase> action)
        {
            if (m_isDisposed) return;
            action(m_db);
        }

        public bool CheckMigrationStatus(string name)
        {
            var collection = m_db.GetCollection<MigrationLiteEntity>("migrations");
            // The unique index on Name keeps at most one migration record per name.
            collection.EnsureIndex(x => x.Name, true);
            var migration = collection.FindOne(x => x.Name == name);
            // A missing record counts as unfinished.
            return migration != null && migration.IsFinished;
        }

        public void SetMigrationAsFinished(string name)
        {
            var collection = m_db.GetCollection<MigrationLiteEntity>("migrations");
            collection.EnsureIndex(x => x.Name, true);
            // Reuses the existing record or creates one with Version 0, and Upsert stores it
            // either way, so repeated calls only refresh UpdateTime.
            var migration = collection.FindOne(x => x.Name == name) ?? new MigrationLiteEntity
            {
                Id = ObjectId.NewObjectId(),
                Name = name,
                Version = 0,
                CreateTime = DateTime.Now,
            };

            migration.UpdateTime = DateTime.Now;
            migration.IsFinished = true;

            collection.Upsert(migration);
        }
    }
}
