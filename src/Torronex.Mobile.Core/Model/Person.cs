/*
 * Person row whose Id is supplied from outside rather than generated, in the shape carried by
 * PersonResponse lists.
 */
using Cirrious.MvvmCross.Community.Plugins.Sqlite;

namespace Torronex.Mobile.Core.Model
{
    public class Person
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Pin { get; set; }

        public string PhotoPath { get; set; }

        public string ImageId { get; set; }
    }

}
