/*
 * Exercises the SQLite-backed Repository end to end: each test inserts rows, then reads, updates,
 * deletes, reseeds or shrinks, and asserts on what comes back. xUnit builds a new instance for
 * every test, so the constructor gives each test its own temporary database file with four table
 * types, and Dispose releases the repository afterwards. Parallel runs are off for the assembly
 * because the Mvx registrations made in the constructor are static and shared.
 */
using System;
using System.IO;
using System.Linq;
using BradaLix.API.Mobile.SQLite;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Community.Plugins.Sqlite;
using Torronex.Mobile.Core.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torronex.Mobile.Tests
{
    public class RepositoryTests : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly Repository repo = new Repository();

        public RepositoryTests()
        {
            Mvx.Initialize();
            // The connection factory is registered before repo.Initialize, which is given test.db
            // inside this test's own temporary folder.
            Mvx.RegisterSingleton<ISQLiteConnectionFactory>(new MvxSQLiteConnectionFactory());
            repo.Initialize(Path.Combine(folder, "test.db"), new[] { typeof(Person), typeof(Setting), typeof(LogEvent), typeof(EventType) });
        }

        public void Dispose()
        {
            repo.Dispose();
        }

        [Fact]
        public void GetsByKeyAndPredicateAndGivesDefaultForAMissingRow()
        {
            Assert.True(repo.Insert(new Person { Id = 7, Name = "Ann", Pin = "1234" }));

            Assert.Equal("Ann", repo.Get<Person>(7).Name);
            Assert.Equal(7, repo.Get<Person>(x => x.Pin == "1234").Id);
            // A missing key or an unmatched predicate gives null rather than throwing.
            Assert.Null(repo.Get<Person>(8));
            Assert.Null(repo.Get<Person>(x => x.Pin == "9999"));
        }

        [Fact]
        public void InsertGivesAnAutoIncrementKeyWhateverTheObjectHolds()
        {
            Assert.True(repo.Insert(new Setting { Id = 1, Name = "A", Value = "1" }));
            // Both objects carry Id 1, yet the stored keys come out 1 and 2, so Insert ignores the
            // supplied key and does not fail on the duplicate.
            Assert.True(repo.Insert(new Setting { Id = 1, Name = "B", Value = "2" }));

            using (var ctx = repo.CreateContext())
            {
                Assert.Equal(new[] { 1, 2 }, repo.Query<Setting>(ctx).Select(s => s.Id).OrderBy(i => i).ToArray());
            }
        }

        [Fact]
        public void UpdatesAndDeletesByItemKeyAndPredicate()
        {
            for (var i = 1; i <= 4; i++)
                repo.Insert(new Person { Id = i, Name = "P" + i, Pin = i.ToString() });

            var person = repo.Get<Person>(1);
            person.Name = "Changed";
            Assert.True(repo.Update(person));
            Assert.Equal("Changed", repo.Get<Person>(1).Name);

            Assert.True(repo.Delete(repo.Get<Person>(1)));
            Assert.True(repo.Delete<Person>(2L));
            // Deleting a key that is already gone returns false instead of throwing.
            Assert.False(repo.Delete<Person>(2L));
            // The predicate removes the row whose Pin is "3", which leaves only Person 4.
            Assert.True(repo.Delete<Person>(x => x.Pin == "3"));

            using (var ctx = repo.CreateContext())
            {
                Assert.Equal(new[] { 4 }, repo.Query<Person>(ctx).Select(p => p.Id).ToArray());
            }
            // Query needs a context from CreateContext, and a null one throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => repo.Query<Person>(null));
        }

        [Fact]
        public void ReseedSetsTheNextKeyAndVacuumKeepsTheRows()
        {
            repo.Insert(new LogEvent { EventCode = "IN" });
            // After a reseed to 100, the next insert takes key 101, and Insert writes that key
            // back into the object, which the check on log.Id relies on.
            Assert.True(repo.Reseed<LogEvent>(100));
            var log = new LogEvent { EventCode = "OUT" };
            repo.Insert(log);
            Assert.Equal(101, log.Id);

            // Shrinking the file must keep existing rows readable by key.
            repo.ShrinkDatabase();
            Assert.Equal("OUT", repo.Get<LogEvent>(101).EventCode);
        }
    }
}
