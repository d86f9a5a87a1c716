/*
 * Holds the connection that was current when the transaction began; it runs no SQL of its own.
 */
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using BradaLix.API.Interfaces;

namespace BradaLix.API.Mobile.SQLite
{
    public class SqliteTransaction : ITransaction
    {
        internal SqliteTransaction(ISQLiteConnection connection)
        {
            this.connection = connection;
        }

        internal ISQLiteConnection connection { get; set; }
    }
}
