/*
 * Weight entry filled by GetWeight and held in Pet.WeightDetails.
 */
using System;

namespace PetHealthManager.Classes
{
    public class WeightConverted
    {
        public long Id { get; set; }
        public int Weight { get; set; }
        public DateTime Date { get; set; }
    }
}
