/*
 * One vet record in Pet.VetDetails: id, date, integer cost and description.
 */
using System;

namespace PetHealthManager.Classes
{
    public class VetClass
    {
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public int Cost { get; set; }
        public string Description { get; set; }
    }
}
