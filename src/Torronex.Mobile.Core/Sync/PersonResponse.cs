/*
 * Reply holding a list of Person rows; People is null until it is assigned.
 */
using Torronex.Mobile.Core.Model;
using System.Collections.Generic;

namespace Torronex.Mobile.Core.Sync
{
    public class PersonResponse : Response
    {
        public List<Person> People { get; set; }
    }
}
