/*
 * One invitation, listed in TotalInfos.Invites, with the ids and names of the inviter and the
 * invited user.
 */
namespace PetHealthManager.Classes
{
    public class Invites
    {
        public string InviteId { get; set; }
        public string Inviter { get; set; }
        public string InviterName { get; set; }
        public string Invited { get; set; }
        public string InvitedName { get; set; }
    }
}
