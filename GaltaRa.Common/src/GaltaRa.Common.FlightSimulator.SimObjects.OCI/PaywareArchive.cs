using GaltaRa.Databases.Models;
using System.Collections.Generic;

namespace GaltaRa.Common.FlightSimulator.SimObjects.OCI
{
    /// <summary>
    /// A payware archive (the product a user buys) and the payware models it holds. Use: the user
    /// has it and OCI may install its models.
    /// </summary>
    public class PaywareArchive
    {
        public string Name { get; set; }
        public bool Use { get; set; }
        public List<ModelDBEntry> Entries { get; private set; } = new List<ModelDBEntry>();

        public PaywareArchive(string name)
        {
            this.Name = name;
        }
    }
}
