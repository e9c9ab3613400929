using System;

namespace PetHealthManager.Classes
{
    /// <summary>
    /// One pet as sent by the pet service; Age is filled by Update before the pet is shown.
    /// </summary>
    public class AnimalClass
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string Species { get; set; } = "";
        public DateTime Birthdate { get; set; }
        public string Tag { get; set; } = "";
        public string Gender { get; set; } = "";
        public int Age { get; set; }

        /// <summary>
        /// Computes the age in whole years from Birthdate.
        /// </summary>
        public void Update()
        {
            DateTime today = DateTime.Today;
            Age = today.Year - Birthdate.Year;
            if (Birthdate.Date > today.AddYears(-Age))
            {
                Age--;
            }
        }
    }
}
