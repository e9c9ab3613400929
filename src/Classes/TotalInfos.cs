/*
 * Result of GetTotalInformation: the user's animals and their invites.
 */
namespace PetHealthManager.Classes
{
    public class TotalInfos
    {
        public AnimalClass[] Animals { get; set; }
        public Invites[] Invites { get; set; }
    }
}
