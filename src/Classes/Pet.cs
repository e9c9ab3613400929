/*
 * One pet as returned by GetPet: its details, vet records and weight entries.
 */
namespace PetHealthManager.Classes
{
    public class Pet
    {
        public AnimalClass Details { get; set; }
        public VetClass[] VetDetails { get; set; }
        public WeightConverted[] WeightDetails { get; set; }
    }
}
