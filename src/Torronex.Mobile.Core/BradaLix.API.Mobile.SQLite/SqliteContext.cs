/*
 * Passes the repository's shared connection to Query and Delete; Dispose releases nothing, because
 * the connection is closed by Repository.Close.
 */
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using BradaLix.API.Interfaces;
using System;

namespace BradaLix.API.Mobile.SQLite
{
    public class SqliteContext : IContext, IDisposable
    {
        internal ISQLiteConnection connection { get; set; }

        internal SqliteContext(ISQLiteConnection connection)
        {
            this.connection = connection;
        }

        #region IDisposable Support
        public void Dispose()
        {
            
        }
        #endregion
    }


}
