// Stand-in for the MvvmCross community SQLite plugin (Cirrious.MvvmCross.Community.Plugins.Sqlite),
// handing on to the NuGet package sqlite-net-pcl.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;

namespace Cirrious.MvvmCross.Community.Plugins.Sqlite
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }

    public interface ISQLiteConnectionFactory
    {
        ISQLiteConnection Create(string address);
    }

    public interface ISQLiteConnection : IDisposable
    {
        void CreateTable(Type type);
        T Get<T>(object pk) where T : new();
        T Get<T>(Expression<Func<T, bool>> predicate) where T : new();
        IEnumerable<T> Table<T>() where T : new();
        int Insert(object obj);
        int Update(object obj);
        int Delete(object objectToDelete);
        int Execute(string query, params object[] args);
        void Close();
    }

    public class MvxSQLiteConnectionFactory : ISQLiteConnectionFactory
    {
        public ISQLiteConnection Create(string address)
        {
            // The address is opened as given, relative to the working folder, unlike the plugin on
            // Android, which places it in the app's personal folder.
            return new MvxSQLiteConnection(new SQLiteConnection(address));
        }
    }

    public class MvxSQLiteConnection : ISQLiteConnection
    {
        private readonly SQLiteConnection connection;

        public MvxSQLiteConnection(SQLiteConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// sqlite-net knows only its own attributes: a key marked here is handed on as its implicit key,
        /// which is the property named Id (the only key name the models use).
        /// </summary>
        public void CreateTable(Type type)
        {
            var flags = CreateFlags.None;
            foreach (var property in type.GetProperties())
            {
                if (property.IsDefined(typeof(PrimaryKeyAttribute)))
                    flags |= CreateFlags.ImplicitPK;
                if (property.IsDefined(typeof(AutoIncrementAttribute)))
                    flags |= CreateFlags.AutoIncPK;
            }
            connection.CreateTable(type, flags);
        }

        public T Get<T>(object pk) where T : new()
        {
            return connection.Get<T>(pk);
        }

        public T Get<T>(Expression<Func<T, bool>> predicate) where T : new()
        {
            return connection.Get(predicate);
        }

        public IEnumerable<T> Table<T>() where T : new()
        {
            return connection.Table<T>();
        }

        public int Insert(object obj)
        {
            return connection.Insert(obj);
        }

        public int Update(object obj)
        {
            return connection.Update(obj);
        }

        public int Delete(object objectToDelete)
        {
            return connection.Delete(objectToDelete);
        }

        public int Execute(string query, params object[] args)
        {
            return connection.Execute(query, args);
        }

        public void Close()
        {
            connection.Close();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
