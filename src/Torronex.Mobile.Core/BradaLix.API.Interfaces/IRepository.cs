/*
 * Declares a generic storage contract: entities are fetched by numeric id or predicate, inserted,
 * updated and deleted with boolean success results, and queried through a context obtained from
 * CreateContext and handed back with ReleaseContext. Transactions come from BeginTransaction and
 * end through Commit or Rollback. Every typed member requires a parameterless constructor.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace BradaLix.API.Interfaces
{
    public interface IRepository : IDisposable
    {
        string Location { get; }
        bool Initialize(string dbName, Assembly model);
        void Close();
        T Get<T>(long id) where T : new();
        T Get<T>(Expression<Func<T, bool>> expression) where T : new();
        IQueryable<T> Query<T>(IContext context) where T : new();
        bool Insert<T>(T item) where T : new();
        bool Update<T>(T item) where T : new();
        bool Delete<T>(T item) where T : new();
        bool Delete<T>(long id) where T : new();
        bool Delete<T>(Expression<Func<T, bool>> expression) where T : new();
        IContext CreateContext();
        void ReleaseContext(IContext context);
        ITransaction BeginTransaction();
        void Commit(ITransaction transaction);
        void Rollback(ITransaction transaction);
        void ShrinkDatabase();
        bool Reseed<T>(long value) where T : new();
    }
}
