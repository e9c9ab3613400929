/*
 * Login and account-creation response; fields default to "" so missing JSON keys read as empty,
 * not null.
 */
namespace PetHealthManager.Classes
{
    public class LoginRequestResult
    {
        public string Id { get; set; } = "";
        public string Token { get; set; } = "";
        public string Name { get; set; } = "";
        public string Register { get; set; } = "";
    }
}
