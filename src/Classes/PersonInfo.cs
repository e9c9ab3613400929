/*
 * User data built after login; the converting constructor copies Id, Token and Name from a
 * LoginRequestResult, leaving RegisterDate at its default.
 */
using System;

namespace PetHealthManager.Classes
{
    public class PersonInfo
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public string Name { get; set; }
        public DateTime RegisterDate { get; set; }

        public PersonInfo()
        {

        }
        public PersonInfo(LoginRequestResult result)
        {
            Id = result.Id;
            Token = result.Token;
            Name = result.Name;

        }
    }
}
