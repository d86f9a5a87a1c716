/*
 * Wraps one SQLite connection behind IRepository and offers typed get, query, insert, update and
 * delete, plus vacuum and autoincrement reseeding. The connection and the lock are static, so
 * every Repository instance shares them, and Initialize must run before any other call. Single-row
 * writes and ShrinkDatabase are serialised on the shared lock; reads, Query, Reseed and the
 * expression-based Delete run without it. Most methods catch InvalidOperationException and report
 * failure as false or default(T) instead of throwing.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using BradaLix.API.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Collections.Concurrent;
using System.Threading;

namespace BradaLix.API.Mobile.SQLite
{
    public class Repository : IRepository, IDisposable
    {
        #region Fields
        /// <summary>
        /// Shared by all instances, like db, because every write goes through the single static
        /// connection.
        /// </summary>
        private static readonly object lockobject = new object();
        private static ISQLiteConnection db = null;
        private string _dblocation;

        public string Location
        {
            get
            {
                return _dblocation;

            }
        }

        #endregion

        public bool Initialize(string dbName, Assembly model)
        {

            // Every exported type in the assembly gets a table, including any that are not models.
            return Initialize(dbName, model.ExportedTypes.ToArray());
        }

        /// <summary>
        /// Replaces the shared connection for all instances and calls CreateTable for each type; it
        /// returns true whenever no exception escapes.
        /// </summary>
        public bool Initialize(string dbName, Type[] modelTypes)
        {
            _dblocation = dbName;

            var connFactory = Mvx.Resolve<ISQLiteConnectionFactory>();

            db = connFactory.Create(_dblocation);

            foreach (var type in modelTypes)
            {
                db.CreateTable(type);
            }

            return true;
        }


        /// <summary>
        /// Closes and disposes the shared connection, then sets it to null so that a second call
        /// does nothing; other calls need Initialize again after this.
        /// </summary>
        public void Close()
        {
            if (db != null)
            {
                db.Close();
                db.Dispose();

                db = null;
            }
        }

        #region Transactions

        public ITransaction BeginTransaction()
        {

            // The transaction only wraps the current connection; Commit and Rollback cast it back,
            // so an ITransaction of another type throws InvalidCastException there.
            return new SqliteTransaction(db);

        }

        public void Commit(ITransaction transaction)
        {
            var t = (SqliteTransaction)transaction;
        }

        public void Rollback(ITransaction transaction)
        {
            var t = (SqliteTransaction)transaction;
        }

        #endregion

        #region Context

        public IContext CreateContext()
        {

            // Contexts share the single connection instead of opening new ones, so releasing one
            // has nothing to free.
            return new SqliteContext(db);

        }

        public void ReleaseContext(IContext context)
        {

        }

        #endregion

        #region Create

        /// <summary>
        /// A lookup that throws InvalidOperationException yields default(T), which is null for the
        /// model classes; App relies on this to detect a missing row.
        /// </summary>
        public T Get<T>(long id) where T : new()
        {
            try
            {
                var returnValue = db.Get<T>(id);

                return returnValue;
            }
            catch (System.InvalidOperationException ex)
            {

            }
            return default(T);
        }

        public T Get<T>(Expression<Func<T, bool>> expression) where T : new()
        {
            try
            {
                var returnValue = db.Get<T>(expression);

                return returnValue;
            }
            catch (System.InvalidOperationException ex)
            {

            }
            return default(T);
        }

        /// <summary>
        /// Rejects a null context or one of another type, then exposes the context's table as
        /// IQueryable; a context without a connection yields an empty sequence.
        /// </summary>
        public IQueryable<T> Query<T>(IContext context) where T : new()
        {
            if (context == null)
                throw new InvalidOperationException("You must pass a valid Context into the Query");
            
            if (!(context is SqliteContext))
                throw new InvalidCastException("The context is not of the correct type");

            var sqliteContext = (SqliteContext)context;

            if (sqliteContext != null && sqliteContext.connection != null)
            {
                try
                {
                    return sqliteContext.connection.Table<T>().AsQueryable<T>();
                }
                catch (System.InvalidOperationException ex)
                {

                }

            }
            return new List<T>().AsQueryable();
        }

        public bool Insert<T>(T item) where T : new()
        {
            Monitor.Enter(lockobject);
            try
            {
                
                var ret = db.Insert(item);


                // Success means exactly one row was affected; an exception caught here falls
                // through to false after the lock is released.
                return ret == 1;
            }
            catch (System.InvalidOperationException ex)
            {

            }
            finally
            {
                Monitor.Exit(lockobject);
            }

            return false;
        }

        #endregion

        #region UPDATE

        public bool Update<T>(T item) where T : new()
        {
            Monitor.Enter(lockobject);
            try
            {
                return db.Update(item) == 1;
            }
            catch (System.InvalidOperationException ex)
            {

            }
            finally
            {
                Monitor.Exit(lockobject);
            }

            return false;
        }

        #endregion

        #region DELETE

        /// <summary>
        /// Runs without the lock. Matching rows are loaded through a fresh context and deleted one
        /// by one, and result is the AND of all the deletes. With three matches where the second
        /// delete affects no row, the answer is false; with no matches it is true. If an exception
        /// is caught, result keeps the value it had reached.
        /// </summary>
        public bool Delete<T>(Expression<Func<T, bool>> expression) where T : new()
        {
            bool result = false;

            SqliteContext context = (SqliteContext)CreateContext();

            if (context != null)
            {
                try
                {
                    if (context.connection != null)
                    {
                        var delList = this.Query<T>(context).Where(expression).ToList();
                        
                        if (delList.Count > 0)
                        {
                            result = true;
                            foreach (var item in delList)
                            {
                                result &= context.connection.Delete(item) == 1;
                            }
                        }

                        
                        return delList.Count == 0 || result;
                    }
                }
                catch (System.InvalidOperationException ex)
                {

                }
                finally
                {
                    ReleaseContext(context);
                }
            }

            return result;
        }

        public bool Delete<T>(T item) where T : new()
        {
            Monitor.Enter(lockobject);
            try
            {
                return db.Delete(item) == 1;
            }
            catch (System.InvalidOperationException ex)
            {

            }
            finally
            {
                Monitor.Exit(lockobject);
            }

            return false;
        }

        public bool Delete<T>(long id) where T : new()
        {
            Monitor.Enter(lockobject);
            try
            {
                // A missing row, or a lookup that throws, returns false.
                var item = db.Get<T>(id);

                if (item != null)
                {
                    return db.Delete(item) == 1;
                }
            }
            catch (System.InvalidOperationException ex)
            {
                return false;
            }
            finally
            {
                Monitor.Exit(lockobject);
            }

            return false;
        }

        public void ShrinkDatabase()
        {
            Monitor.Enter(lockobject);
            try
            {
                // VACUUM rebuilds the database file, so it holds the lock to keep the locked write
                // methods out while it runs.
                db.Execute("VACUUM;");
            }
            catch (System.InvalidOperationException ex)
            {
                
            }
            finally
            {
                Monitor.Exit(lockobject);
            }            
        }

        #endregion
        #region RESEED

        /// <summary>
        /// Sets the SQLite AUTOINCREMENT counter in sqlite_sequence for the table named after the
        /// type, and any exception gives false. With value 100 the next generated key is 101,
        /// unless the table already holds a larger one. If the table has no row in sqlite_sequence,
        /// nothing changes and the method still returns true.
        /// </summary>
        public bool Reseed<T>(long value) where T : new()
        {

            try
            {
                db.Execute("update sqlite_sequence set seq = ? where name = ?", value, typeof(T).Name);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion

        #region IDisposable Support
        public void Dispose()
        {
           // Closes the static connection, which affects every instance and not only this one.
           this.Close();
        }
        #endregion

    }
}
