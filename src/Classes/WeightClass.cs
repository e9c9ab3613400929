/*
 * Weight entry with a numeric id, integer weight and date, shaped like WeightConverted.
 */
using System;

namespace PetHealthManager.Classes
{
    public class WeightClass
    {
        public long Id { get; set; }
        public int Weight { get; set; }
        public DateTime Date { get; set; }
    }
}
